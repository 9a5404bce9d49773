// The prefabs that the game loads by a Resources path or holds as references, built by the host
// in code as Unity would load them from the prefab files (which are not written). Each is built the
// first time it is loaded, as an asset: in no scene, with no messages until it is instantiated.
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static partial class Prefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/Menu/LevelControllerMenu", () =>
            {
                GameObject go = Obj("LevelControllerMenu", null, typeof(LevelControllerMenu), typeof(SceneAudioFiles));
                go.GetComponent<LevelControllerMenu>().sceneAudioFileAsset = go.GetComponent<SceneAudioFiles>();
                go.GetComponent<SceneAudioFiles>().sceneAudioClips = new[] { ResLoad.SOUNDEFFCLIPS.menu_button_click };
                return go;
            });
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Cartoon1", () => Cartoon(2));
            RegisterSelectionPrefabs();
            RegisterLevelPrefabs();
            RegisterLevelPlayPrefabs();
        }

        // The prefabs of the levels (Prefabs.Levels.cs).
        static partial void RegisterLevelPrefabs();
        // The characters, helpers and hats that the data refers to, for the loadout screen (Prefabs.Selection.cs).
        static partial void RegisterSelectionPrefabs();
        // The enemies, hazards, boosts and helpers that the level data names (Levels.Hazards.cs, Levels.Gameplay.cs).
        static partial void RegisterLevelPlayPrefabs();

        // The intro cartoon: pages of one part each, an Animator with the clips "pageN_on" and
        // "pageN_off" (played after a tap, it ends with the page's animationEnd event), and the next button.
        static GameObject Cartoon(int pages)
        {
            GameObject go = new GameObject("Cartoon1");
            go.AddComponent<AudioSource>();
            System.Collections.Generic.List<AnimationClip> clips = new System.Collections.Generic.List<AnimationClip>();
            CartoonPage cartoon = go.AddComponent<CartoonPage>();
            cartoon.background = Obj("Background", go.transform, typeof(MeshRenderer)).transform;
            cartoon.background.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            cartoon.pages = new Transform[pages];
            for (int i = 0; i < pages; i++)
            {
                cartoon.pages[i] = Obj("Page" + (i + 1), go.transform).transform;
                Obj("Part", Obj("Holder", cartoon.pages[i]).transform, typeof(MeshRenderer));
                foreach (string state in new[] { "_on", "_off" })
                {
                    AnimationClip clip = new AnimationClip { name = "page" + (i + 1) + state, length = 1.5f };
                    if (state == "_off") clip.events = new[] { new AnimationEvent { functionName = "animationEnd", time = 1.5f, intParameter = i + 1 } };
                    clips.Add(clip);
                }
            }
            cartoon.nextButton = Obj("Next", go.transform, typeof(MouseDownMethodCall)).GetComponent<MouseDownMethodCall>();
            cartoon.nextButton.arg2 = Loc.ID.button_cartoon;
            // the Animator after the page: CartoonPage.Awake finds it bound
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(clips.ToArray(), null, null);
            return go;
        }
    }
}
