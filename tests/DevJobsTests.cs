/*
 * Tests developer-only components in isolation and, in the second class, three automation features
 * inside a fully started game. The first class resets PlayerLoop for each test, builds bare
 * GameObjects, sends Unity messages such as OnDrawGizmos, OnGUI and OnPreRender through
 * SendMessage, and reads what was drawn from Gizmos.Drawn and GUI.Drawn. Geometry cases carry
 * worked numbers, so the expected world positions can be checked by hand. The game tests switch
 * FeatureOnOff flags at the Start load step, then follow the menu and level scenes and the
 * settings stored in the SQLite database.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The jobs for the game's makers: gizmos, mesh tools, the layout save, automatic testing, performance tools.
    public class DevJobsTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test starts from a reset
        /// PlayerLoop.
        /// </summary>
        public DevJobsTests() { PlayerLoop.Reset(); }

        /// <summary>
        /// Compares by the length of the difference, within 1e-3, because positions come from
        /// transforms and float arithmetic; the failure message shows both vectors.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual); }

        // As the editor draws them: the stand-in keeps what OnDrawGizmos drew.
        static System.Collections.Generic.List<(string shape, Vector3 a, Vector3 b, float radius, Color color)> Draw(Component c)
        {
            // Drawn is shared, so it is cleared first. The component is destroyed after drawing,
            // so the next gizmo added to the same GameObject draws alone. The list returned is
            // that shared list, valid only until the next Draw.
            Gizmos.Drawn.Clear();
            c.SendMessage("OnDrawGizmos");
            Object.DestroyImmediate(c);
            return Gizmos.Drawn;
        }

        [Fact]
        public void MeshGizmosDrawTheBoundsNormalsVerticesAndHighlightedTriangle()
        {
            // A unit quad facing -z at (2,0,0), scale 2: world corners (2,0) (4,0) (4,2) (2,2).
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
            mesh.normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            GameObject go = new GameObject("quad");
            go.transform.position = new Vector3(2, 0, 0);
            go.transform.localScale = new Vector3(2, 2, 2);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();

            // Local bounds have centre (0.5,0.5,0) and size (1,1,0); scaled by 2 and moved by
            // (2,0,0), that gives centre (3,1,0) and size (2,2,0).
            var d = Draw(go.AddComponent<MeshBoundsGizmo>());
            Assert.Equal(("wirecube", new Vector3(3, 1, 0), new Vector3(2, 2, 0)), (d[0].shape, d[0].a, d[0].b));
            MeshNormalGizmo normals = go.AddComponent<MeshNormalGizmo>();
            normals.drawGizmo = true;
            d = Draw(normals);
            // One line per vertex: vertex 2 at local (1,1) lands on world (4,2,0), and its back
            // normal runs 5 units toward -z.
            Assert.Equal(4, d.Count);
            Near(new Vector3(4, 2, 0), d[2].a);
            Near(new Vector3(4, 2, -5), d[2].b);
            d = Draw(go.AddComponent<MeshVerticesGizmo>());
            // One sphere of radius 0.02 per vertex; vertex 3 at local (0,1) is world (2,2,0).
            Assert.Equal(("wiresphere", new Vector3(2, 2, 0), 0.02f, 4), (d[3].shape, d[3].a, d[3].radius, d.Count));
            MeshTriangleIndexGizmo tri = go.AddComponent<MeshTriangleIndexGizmo>();
            tri.drawGizmo = true;
            tri.highlightTri = 1;   // (2,0) (4,2) (2,2), pulled a quarter toward their middle (8/3, 4/3)
            d = Draw(tri);
            // One line per edge of triangle 1. The first line joins the pulled-in first and second
            // corners: (2,0) becomes (2+1/6, 1/3) and (4,2) becomes (3.5+1/6, 1.5+1/3).
            Assert.Equal(3, d.Count);
            Near(new Vector3(2f + 1f / 6f, 1f / 3f, 0), d[0].a);
            Near(new Vector3(3.5f + 1f / 6f, 1.5f + 1f / 3f, 0), d[0].b);

            // The collider's corners ±0.5, moved by (1,1): sides 0 and 2 start at corners 2 and 0.
            go.AddComponent<PolygonCollider2D>();
            // Scale goes back to 1, so the collider corners reach world space through the position
            // alone, (0.5,0.5) becoming (1.5,1.5).
            go.transform.localScale = Vector3.one;
            go.transform.position = new Vector3(1, 1, 0);
            PolygonColliderCornerGizmo corners = go.AddComponent<PolygonColliderCornerGizmo>();
            // A -1 entry draws nothing, which leaves two spheres of radius 0.1: red for the first
            // side and blue for the third, both at half alpha.
            corners.sideStarts = new[] { 2, -1, 0, -1 };
            d = Draw(corners);
            Assert.Equal(2, d.Count);
            Assert.Equal((new Vector3(1.5f, 1.5f, 0), 0.1f, new Color(1f, 0f, 0f, 0.5f)), (d[0].a, d[0].radius, d[0].color));
            Assert.Equal((new Vector3(0.5f, 0.5f, 0), new Color(0f, 0f, 1f, 0.5f)), (d[1].a, d[1].color));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void PolygonConstellationMarksTheCornersAndItsEdgeHighlightOutlinesThem()
        {
            // A square collider (corners ±0.5) with the outline as a child, all awoken at once.
            GameObject root = new GameObject("polygon");
            // Kept inactive while the outline child, the point prefab and the sprite are set, so
            // every Awake sees the finished hierarchy when the root is activated.
            root.SetActive(false);
            root.AddComponent<PolygonCollider2D>();
            GameObject edge = new GameObject("edge");
            edge.transform.SetParent(root.transform);
            MeshFilter outline = edge.AddComponent<MeshFilter>();
            edge.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Sprites/Default"));
            edge.AddComponent<PolygonEdgeHighlight>();
            PolygonConstellation pc = root.AddComponent<PolygonConstellation>();
            using (PlayerLoop.Assets()) pc.PrefabPolygonConstellationPoint = new GameObject("point").AddComponent<SpriteRenderer>();
            pc.pointImage = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            root.SetActive(true);

            // One SpriteRenderer per collider corner, in corner order: corner 2 is (0.5,0.5) and
            // shows pointImage.
            SpriteRenderer[] points = root.GetComponentsInChildren<SpriteRenderer>();
            Assert.Equal(4, points.Length);
            Assert.Equal((new Vector3(0.5f, 0.5f, 0), pc.pointImage), (points[2].transform.localPosition, points[2].sprite));
            // One line of four vertices an edge, 0.25 wide, mitred at the corners: the first along (-0.5,-0.5)-(0.5,-0.5).
            Vector3[] v = outline.sharedMesh.vertices;
            // Four edges of four vertices give 16 vertices; two triangles per edge, at three
            // indices each, give 24 indices.
            Assert.Equal((16, 24), (v.Length, outline.sharedMesh.triangles.Length));
            // Even vertices sit on the outer side, 0.25 out along both axes at the mitred corner;
            // odd vertices lie on the collider corners.
            Near(new Vector3(-0.75f, -0.75f, 0), v[0]);
            Near(new Vector3(-0.5f, -0.5f, 0), v[1]);
            Near(new Vector3(0.75f, -0.75f, 0), v[2]);
            Near(new Vector3(0.5f, -0.5f, 0), v[3]);
            // Three corners of four leave the outline open: two lines.
            pc.generate(3);
            // Two edges of four vertices each.
            Assert.Equal(8, outline.sharedMesh.vertexCount);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void PolyShadowsShowExceptAtHighQuality()
        {
            GameObject shadow = new GameObject("shadow");
            shadow.AddComponent<PolyShadow>();
            GameObject level = new GameObject("level");
            // The level stays inactive so LevelController and DatabaseEscape run no Awake; the
            // test wires the static instance and the device settings by hand.
            level.SetActive(false);
            LevelController lc = level.AddComponent<LevelController>();
            DatabaseEscape.instance = level.AddComponent<DatabaseEscape>();
            DatabaseEscape.instance.settingsDevice = new DatabaseEscape.SettingSave(0L);
            lc.polyShadows = Object.FindObjectsOfType<PolyShadow>();   // as LevelController.Awake finds them

            // The PolyShadow object is hidden at High quality and shown again at Med;
            // updateQuality is called after each change for it to take effect.
            Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.quality, ((int)Gval.Quality.High).ToString());
            lc.updateQuality();
            Assert.False(shadow.activeSelf);
            Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.quality, ((int)Gval.Quality.Med).ToString());
            lc.updateQuality();
            Assert.True(shadow.activeSelf);
            // The static instance is cleared so later tests do not find this level's settings.
            DatabaseEscape.instance = null;
        }

        [Fact]
        public void MeshDynamicBatchOptimizerMergesDuplicateVerticesAndRebuildsTheMesh()
        {
            // Two triangles that share no vertices: 3 duplicates 0 and 4 duplicates 2.
            Mesh mesh = new Mesh { name = "quad" };
            mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
            mesh.normals = new Vector3[6];
            mesh.uv = new Vector2[6];
            // Each index points to its own vertex at first; once merged, the triangles should read
            // 0,1,2,0,2,3.
            mesh.triangles = new[] { 0, 1, 2, 3, 4, 5 };
            GameObject go = new GameObject("batch");
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            MeshDynamicBatchOptimizer opt = go.AddComponent<MeshDynamicBatchOptimizer>();

            // loadFromMesh reads the mesh into the optimizer, and removeIndex removes a vertex
            // only when another has its position. Each removal shifts later indices down, so 3 is
            // asked for twice. makeMesh then writes the result back as a new mesh.
            opt.loadFromMesh();
            opt.removeIndex(1);   // no duplicate: stays
            opt.removeIndex(3);
            opt.removeIndex(3);   // the former 4
            opt.makeMesh();

            Mesh result = go.GetComponent<MeshFilter>().sharedMesh;
            // The rebuilt mesh gets a (crop) suffix, and its normals are cut to the same four
            // entries as its vertices.
            Assert.Equal(("quad(crop)", 4, 4), (result.name, result.vertexCount, result.normals.Length));
            Assert.Equal(new Vector3(0, 1, 0), result.vertices[3]);
            // The former vertex 5, (0,1,0), is now at index 3.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, result.triangles);
        }

        [Fact]
        public void SaveableUniqueIdentifierSavesALayoutToAFileAndLoadsItBack()
        {
            const string path = "Prefabs/Test/Crate";
            // A factory for the path makes Resources.Load produce a Crate that carries its
            // prefabPath in ObjectGlobalInfo, which lets load re-create it from the saved bytes.
            Resources.RegisterPrefab(path, () => { GameObject g = new GameObject("Crate"); g.AddComponent<ObjectGlobalInfo>().prefabPath = path; return g; });
            GameObject layout = new GameObject("layout");
            SaveableUniqueIdentifier saveable = layout.AddComponent<SaveableUniqueIdentifier>();
            layout.SendMessage("Reset");   // the editor gives a new component its id
            Transform crate = Object.Instantiate(Resources.Load<Transform>(path));
            crate.parent = layout.transform;
            crate.position = new Vector3(1, 2, 3);
            crate.localScale = new Vector3(2, 2, 2);
            crate.rotation = Quaternion.Euler(0, 90, 0);

            // The bytes pass through a real file. Once the crate is destroyed, the static load
            // rebuilds it under the layout with its position, scale and rotation.
            string file = Path.Combine(Application.persistentDataPath, "layout.bytes");
            File.WriteAllBytes(file, saveable.save());
            Object.DestroyImmediate(crate.gameObject);
            SaveableUniqueIdentifier.load(File.ReadAllBytes(file));

            Transform loaded = layout.transform.GetChild(0);
            Assert.Equal((1, "Crate"), (layout.transform.childCount, loaded.name));
            Near(new Vector3(1, 2, 3), loaded.position);
            Near(new Vector3(2, 2, 2), loaded.localScale);
            // A yaw of 90° turns forward from +z to +x.
            Near(Vector3.right, loaded.forward);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void MouseRandomizerWandersOverTheScreenAndItsDrawerDrawsThePointerThere()
        {
            MouseRandomizer mr = new GameObject("EventSystem").AddComponent<MouseRandomizer>();
            MouseRandomizerDrawer drawer = new GameObject("GlobalController").AddComponent<MouseRandomizerDrawer>();
            // Starting at 0.95 on both axes puts the pointer beside the edges, where every step
            // must keep it within 0..1.
            mr.pointerPos = new Vector2(0.95f, 0.95f);
            for (int i = 0; i < 100; i++)   // a screen of travel from near a corner
            {
                PlayerLoop.Frame();
                Assert.InRange(mr.pointerPos.x, 0f, 1f);
                Assert.InRange(mr.pointerPos.y, 0f, 1f);
            }
            Assert.NotEqual(new Vector2(0.95f, 0.95f), mr.pointerPos);

            GUI.Drawn.Clear();
            drawer.SendMessage("OnGUI");
            // The drawer draws exactly one GUI rectangle, centred on the pointer scaled from 0..1
            // to screen pixels.
            Assert.Equal(new Vector2(mr.pointerPos.x * Screen.width, mr.pointerPos.y * Screen.height), Assert.Single(GUI.Drawn).position.center);
        }

        [Fact]
        public void PerfTestingTurnsItsObjectToThePlayer()
        {
            // perfTesting reads the static Gval.player, which is cleared afterwards so other tests
            // start without a player.
            Gval.player = new GameObject("player").transform;
            Gval.player.position = new Vector3(10, 5, 10);
            GameObject go = new GameObject("perf");
            go.AddComponent<perfTesting>();
            PlayerLoop.Run(1);
            // From the origin, the player at (10,5,10) with y dropped gives forward (1,0,1)
            // normalized, so the object turns about the vertical axis only.
            Near(new Vector3(1, 0, 1).normalized, go.transform.forward);
            Gval.player = null;
        }

        [Fact]
        public void RenderTimeCollectorMeasuresTheFrameRateAndTheCamerasRenderTime()
        {
            GameObject cam = new GameObject("camera");
            cam.AddComponent<Camera>();
            RenderTimeCollector rtc = cam.AddComponent<RenderTimeCollector>();
            for (int i = 0; i < 55; i++)   // the camera renders once a frame; a second in, the counts restart
            {
                cam.SendMessage("OnPreRender");
                cam.SendMessage("OnPostRender");
                PlayerLoop.Frame();
            }
            // The frame loop runs at 50 fps, as UIFPSText also shows, so after the one-second
            // restart fps reads about 50; the lowest render time can be no more than the average.
            Assert.InRange(rtc.fps, 49f, 51f);
            Assert.InRange(rtc.renderTimeLowest, 0f, rtc.avgRenderTime);
        }

        [Fact]
        public void UIFPSTextShowsTheFrameRate()
        {
            GameObject go = new GameObject("fps");
            Text text = go.AddComponent<Text>();
            go.AddComponent<UIFPSText>();
            PlayerLoop.Run(2);
            // Two frames are enough for the text to read FPS followed by the whole frame rate.
            Assert.Equal("FPS 50", text.text);
        }

        [Fact]
        public void DebugCanvasF10ShowsTheSlidersAndPausesThenResumes()
        {
            GameObject sliders = new GameObject("Debug_sliders");
            GameObject mc = new GameObject("MainController");
            // MainController stays inactive so its own startup does not run; the test reaches it
            // through Gval.mainController.
            mc.SetActive(false);
            MainController main = mc.AddComponent<MainController>();
            Gval.mainController = mc.transform;
            new GameObject("debug").AddComponent<DebugCanvas>();
            PlayerLoop.Run(1);
            Assert.False(sliders.activeSelf);

            // F10 toggles. The first press shows the sliders, pauses MainController and sets
            // timeScale to 0. The key is released for one frame so the second press counts as new
            // and undoes all three.
            Input.SetKey(KeyCode.F10, true);
            PlayerLoop.Run(1);
            Assert.Equal((true, true, 0f), (sliders.activeSelf, main.paused, Time.timeScale));
            Input.SetKey(KeyCode.F10, false);
            PlayerLoop.Run(1);
            Input.SetKey(KeyCode.F10, true);
            PlayerLoop.Run(1);
            Assert.Equal((false, false, 1f), (sliders.activeSelf, main.paused, Time.timeScale));
            // Input and the static controller are reset so later tests start from an empty state.
            Input.ResetInput();
            Gval.mainController = null;
        }

        [Fact]
        public void SliderControllerBindsTheSliderToAFloatOfTheReceiver()
        {
            MeshVerticesGizmo receiver = new GameObject("receiver").AddComponent<MeshVerticesGizmo>();
            GameObject go = new GameObject("slider");
            // Inactive until the TextValue and Handle Slide Area children exist, so
            // SliderController finds them when it wakes.
            go.SetActive(false);
            Slider slider = go.AddComponent<Slider>();
            SliderController sc = go.AddComponent<SliderController>();
            sc.receiver = receiver.transform;
            sc.valueName = "radius";
            sc.maxValue = 2f;
            Text value = new GameObject("TextValue").AddComponent<Text>();
            value.transform.SetParent(go.transform);
            Text label = new GameObject("Handle Slide Area").AddComponent<Text>();
            label.transform.SetParent(go.transform);
            go.SetActive(true);

            // On start the slider takes the receiver's radius, 0.02, as its value and the field
            // name as its label; the value text has two decimals and no zero before the point.
            Assert.Equal((0.02f, 2f, "radius", ".02"), (slider.value, slider.maxValue, label.text, value.text));
            // Moving the slider writes the named float on the receiver and refreshes the value
            // text, now 1.50.
            slider.value = 1.5f;
            Assert.Equal((1.5f, "1.50"), (receiver.radius, value.text));
        }

        [Fact]
        public void NavMeshTestFindsThePathToItsTargetEverySecond()
        {
            NavMeshTest nav = new GameObject("nav").AddComponent<NavMeshTest>();
            nav.target = new GameObject("target").transform;
            nav.target.position = new Vector3(3, 0, 4);
            // Runs past one second so the once-a-second path search has run at least once.
            PlayerLoop.RunUntil(() => Time.time > 1.05f);
            // The path field is private, so it is read through reflection.
            var path = (NavMeshPath)typeof(NavMeshTest).GetField("path", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(nav);
            // With nothing in the way, the path is just the start at the origin and the target.
            Assert.Equal(new[] { Vector3.zero, new Vector3(3, 0, 4) }, path.corners);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Benchmark03SpawnsItsLabels()
        {
            var bench = new GameObject("bench").AddComponent<TMPro.Examples.Benchmark03>();
            // One frame is enough for Benchmark03 to spawn NumberOfNPC TextMeshPro labels, each
            // showing @ at size 96.
            PlayerLoop.Run(1);
            TMPro.TextMeshPro[] labels = Object.FindObjectsOfType<TMPro.TextMeshPro>();
            Assert.Equal(bench.NumberOfNPC, labels.Length);
            Assert.All(labels, l => Assert.Equal(("@", 96f), (l.text, l.fontSize)));
        }
    }
}

namespace Tests
{
    // The developers' jobs that need the whole game started.
    public class DevJobsGameTests : GameTest
    {
        [Fact]
        public void AutomaticRoutineTestingPlaysTheLevelsInTurnFromTheMenu()
        {
            // the developer ticks the feature on the FeatureOnOff asset before the menu scene is loaded
            Assert.True(Start.Game.Start(p => { if (p == Init.LoadProgress.Start) Resources.Load<FeatureOnOff>("Data/FeatureOnOff").AutomaticRoutineTesting = true; }));
            // With routine testing on, the menu leaves by itself and loads the first Forest level.
            Assert.True(PlayerLoop.RunUntil(() => !GloFu.isMenuScene, 500));
            ThemeInfo.LevelID[] forest = ResLoad.instance.themeInfos[0].levels;
            Assert.Equal(forest[0].sceneName, SceneManager.GetActiveScene().name);
            // The clock for the 30 s limit starts only once the run is going.
            Assert.True(Start.Levels.RunUntilRunning());

            // 30 s into the run it is ended as the game ends one, back to the menu's game over screen
            float started = Time.time;
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 2000));
            Assert.InRange(Time.time - started, 25f, 31f);
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            // and a while later the next level of the theme is played
            Assert.True(PlayerLoop.RunUntil(() => !GloFu.isMenuScene, 500));
            // The next scene is the second Forest level, and the selected level index has moved to
            // 1.
            Assert.Equal((forest[1].sceneName, 1), (SceneManager.GetActiveScene().name, ProgressPanelsV2.instance.selectedLevelIndex));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void AutomaticTestingClicksTheMenuWithTheWanderingPointer()
        {
            // the developer ticks the feature on the FeatureOnOff asset before the menu scene is loaded
            Assert.True(Start.Game.Start(p => { if (p == Init.LoadProgress.Start) Resources.Load<FeatureOnOff>("Data/FeatureOnOff").automaticTesting = true; }));
            // With automaticTesting on, the start puts a MouseRandomizer on the EventSystem
            // object, a child of the main menu.
            MouseRandomizer mr = GameObject.Find("EventSystem").GetComponent<MouseRandomizer>();
            Assert.Equal(MainMenu.instance.transform, mr.transform.parent);
            // the pointer wanders and is drawn where it is (its y from the top)
            Vector2 before = mr.pointerPos;
            GUI.Drawn.Clear();
            PlayerLoop.Run(1);
            Assert.NotEqual(before, mr.pointerPos);
            Assert.Contains(GUI.Drawn, d => d.position.center == new Vector2(mr.pointerPos.x * Screen.width, mr.pointerPos.y * Screen.height));

            // held on a level of the map (a few pixels wide, which the wandering pointer crosses in a frame or two,
            // and the map may still glide from a flick), its clicks leave the map that the start shows: the level
            // tapped opens its character select
            mr.enabled = false;
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                Vector3 level = GlobalController.activeCamera.GetComponent<Camera>().WorldToScreenPoint(Start.MenuScene.LevelButtonPosition(1, 0));
                // The camera's screen y counts from the bottom, while pointerPos.y counts from the
                // top, hence 1 minus; it is recomputed every frame because the map may still be
                // moving.
                mr.pointerPos = new Vector2(level.x / Screen.width, 1f - level.y / Screen.height);
                return ProgressPanelsV2.instance.currentMenuScreen != ProgressPanelsV2.MenuScreen.LevelSelect;
            }, 50));
            // Within 50 frames the menu leaves LevelSelect, and it must land on CharacterSelect.
            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterSelect, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void AutomaticPerformanceTestMeasuresTheFrameRateAndKeepsTheQualityItChooses()
        {
            StartToMenu();
            // a first run sets Low quality (Init) and measures nothing: nothing in the start runs the
            // measurement, which runs when the device's quality is Automatic
            Assert.Equal("1", Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.quality));
            Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.quality, ((int)Gval.Quality.Automatic).ToString());
            bool done = false, measuring = false;
            // Wraps the measuring coroutine so the test can see it finish; done is set only after
            // the inner coroutine has ended.
            System.Collections.IEnumerator Run() { yield return MainMenu.instance.StartCoroutine(MainMenu.instance.Startup_AutomaticPerfTest(false)); done = true; }
            MainMenu.instance.StartCoroutine(Run());
            // measuring latches as soon as the loading panel shows in MeasurePerf mode, because
            // the panel is gone by the time done is true.
            Assert.True(PlayerLoop.RunUntil(() => { measuring |= MenuPanels.instance.isPanelActive(Gval.MENUPANEL.LoadingPanel) && LoadingPanel.loadingType == LoadingPanel.LoadingType.MeasurePerf; return done; }, 1000));
            Assert.True(measuring);
            Assert.False(MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.LoadingPanel));

            // the map camera's RenderTimeCollector measured the stand-in's 50 fps (to float rounding) and
            // near-0 ms renders: High above 50 fps, else Med above 45 (MainMenu.autodetectPerformanceSettings)
            System.Reflection.BindingFlags f = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            float fps = (float)typeof(MainMenu).GetField("avgFPS", f).GetValue(MainMenu.instance);
            Assert.InRange(fps, 49.9f, 50.1f);
            Assert.InRange((float)typeof(MainMenu).GetField("minRenderTime", f).GetValue(MainMenu.instance), 0f, 4.5f);
            // fps is near 50, so whether it ends up just above 50 decides High or Med.
            string chosen = ((int)(fps > 50f ? Gval.Quality.High : Gval.Quality.Med)).ToString();
            // The quality chosen is stored as its enum number in text, and antialiasing is stored
            // as 0.
            Assert.Equal((chosen, "0"), (Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.quality), Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.antialiasing)));
            Assert.Equal(chosen, Settings.instance.qualitySetting.ToString());
            Assert.Empty(PlayerLoop.Exceptions);

            // the database keeps it
            Start.Game.Quit();
            // After Quit the SQLite file in dataPath is opened directly, and the KeyValueDevice
            // row for quality must hold the chosen number.
            SQLite db = new SQLite();
            Assert.True(db.open(Directory.GetFiles(dataPath, "*.sqlite")[0]));
            System.Collections.Generic.List<object> binds = new System.Collections.Generic.List<object> { "quality" };
            System.Collections.Generic.List<object[]> rows = new System.Collections.Generic.List<object[]>();
            Assert.True(db.executeSelect("SELECT value FROM KeyValueDevice WHERE key = ?", ref binds, ref rows));
            db.close();
            Assert.Equal(chosen, rows[0][0]);
        }
    }
}
