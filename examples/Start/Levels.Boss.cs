// The boss levels as their scenes hold them: the last levels of the forest (the excavator, then the
// lumberjack), the wild west (Madam) and the arctic (the submarine, whose third stage brings on the
// gentleman). Each scene gets its LevelController's bossLevelType, theBoss and extraTransforms (0: the
// arena's gate, 1: the object with the fight's level control, 2: the boss indicator), the
// BossSpecialLevelController, and the boss with what the fight uses: its weapons, helpers, minions,
// arena points, gates and stage handlers. The prefabs the fights instantiate (minions, ammo, shells,
// ragdolls, effects) are registered here once.
using System;
using UnityEngine;
using CS.Boss;
using static Start.Build;

namespace Start
{
    public static partial class Levels
    {
        /// <summary>
        /// Scene names that `BossScenes.Build` switches on. A scene with any other name gets no
        /// boss objects from this file, though the boss prefabs are still registered on the first
        /// call.
        /// </summary>
        public const string ExcavatorScene = "Forest_Boss_Excavator", LumberjackScene = "Forest_Boss_Lumberjack",
            MadamScene = "WildWest_Boss_Madam", SubmarineScene = "Arctic_Boss_Submarine";

        /// <summary>
        /// The body of the partial method: every call of `BuildBoss` inside `Levels` passes the
        /// level's context straight to `BossScenes.Build`.
        /// </summary>
        static partial void BuildBoss(LevelContext c) { BossScenes.Build(c); }
    }

    /// <summary>
    /// Builds the objects of the four boss scenes in code, one method per fight. It wires each
    /// component's fields the way a saved scene would hold them.
    /// </summary>
    static class BossScenes
    {
        /// <summary>
        /// Layers given to the bosses, their helpers and minions (9), and to every shot made by
        /// `Shot` (10).
        /// </summary>
        const int BossEnemyLayer = 9, BossShotLayer = 10;
        /// <summary>
        /// Set after the first `Build`, so the prefab factories are registered only once however
        /// many boss scenes are built.
        /// </summary>
        static bool prefabsRegistered;

        public static void Build(LevelContext c)
        {
            // Registration has to come before any fight is built, because the fight builders load
            // these prefabs through `Prefab`, which throws when a path has nothing behind it. The
            // flag is set only after `RegisterBossPrefabs` returns, so a throw there leaves it
            // false and the next `Build` tries again.
            if (!prefabsRegistered) RegisterBossPrefabs();
            prefabsRegistered = true;
            // Matches the scene name against the constants above; an unmatched name falls through
            // with nothing built.
            switch (c.scene)
            {
                case Levels.ExcavatorScene: BuildExcavatorFight(c); break;
                case Levels.LumberjackScene: BuildLumberjackFight(c); break;
                case Levels.MadamScene: BuildMadamFight(c); break;
                case Levels.SubmarineScene: BuildSubmarineFight(c); break;
            }
        }

        // ---- what every boss scene holds ----

        static CharacterInfoAsset Info(string name) { return Asset<CharacterInfoAsset>("XFiles/" + name); }

        /// <summary>
        /// `Obj` parents with `SetParent(parent, false)`, and the position is set afterwards in
        /// world space. So every position handed to `At` is a world position, even for a child: a
        /// floe at (x, -0.5, 16) under a group at (x, 0, 18) stays at world (x, -0.5, 16).
        /// </summary>
        static GameObject At(string name, Transform parent, Vector3 position, params Type[] components)
        {
            GameObject go = Obj(name, parent, components);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// The character asset comes from `Resources` under "XFiles/" plus the name, and `Asset`
        /// throws if it is not there. With no head given, the object's own transform serves as the
        /// head.
        /// </summary>
        static ObjectGlobalInfo Character(GameObject go, string info, Transform head)
        {
            ObjectGlobalInfo ogi = go.AddComponent<ObjectGlobalInfo>();
            ogi.myCharacterInfo = Info(info);
            ogi.head = head != null ? head : go.transform;
            return ogi;
        }

        /// <summary>
        /// Each (function, time) pair becomes one animation event in argument order, its time in
        /// seconds from the clip's start. For example, ("lumberjackIsUp", 1.5f) on a clip 1.5 long
        /// fires as the clip ends.
        /// </summary>
        static AnimationClip Clip(string name, float length, params (string function, float time)[] events)
        {
            AnimationClip clip = new AnimationClip { name = name, length = length };
            AnimationEvent[] list = new AnimationEvent[events.Length];
            for (int i = 0; i < events.Length; i++) list[i] = new AnimationEvent { functionName = events[i].function, time = events[i].time };
            clip.events = list;
            return clip;
        }

        /// <summary>
        /// Parameter 0 is always the float "walkspeed", and each name in `bools` follows as a bool.
        /// Three layers are named "Base Layer", "Layer1", "Layer2". A call with no bools still gets
        /// "walkspeed".
        /// </summary>
        static Animator Animated(GameObject go, int layers, AnimationClip[] clips, params string[] bools)
        {
            AnimatorControllerParameter[] ps = new AnimatorControllerParameter[bools.Length + 1];
            ps[0] = new AnimatorControllerParameter { name = "walkspeed", type = AnimatorControllerParameterType.Float };
            for (int i = 0; i < bools.Length; i++) ps[i + 1] = new AnimatorControllerParameter { name = bools[i], type = AnimatorControllerParameterType.Bool };
            string[] layerNames = new string[layers];
            for (int i = 0; i < layers; i++) layerNames[i] = i == 0 ? "Base Layer" : "Layer" + i;
            Animator anim = go.AddComponent<Animator>();
            anim.runtimeAnimatorController = new RuntimeAnimatorController(clips, layerNames, ps);
            return anim;
        }

        /// <summary>
        /// A `rangedPosition` at a world position with its min and max range, used for the middle
        /// of the map, the camp points, drop points and targets.
        /// </summary>
        static rangedPosition Area(string name, Transform parent, Vector3 position, float min, float max)
        {
            rangedPosition area = At(name, parent, position, typeof(rangedPosition)).GetComponent<rangedPosition>();
            area.minRange = min;
            area.maxRange = max;
            return area;
        }

        // Marks the level a boss level of the type: the boss, the fight's level control, the arena's
        // gate and the indicator that points at the boss while it is off screen (its finger shows the
        // boss during the start-up cinematic).
        static void BossLevel(LevelContext c, LevelController.BOSSLEVEL type, Transform boss, Transform control, Transform gate)
        {
            // The boss, the control and the gate go into `extraTransforms` in slots 0 (gate), 1
            // (control) and 2 (indicator). Only the submarine fight passes a gate; the others
            // leave slot 0 null.
            LevelController lc = c.levelController;
            lc.bossLevelType = type;
            lc.theBoss = boss;
            lc.gameObject.AddComponent<BossSpecialLevelController>();
            // The indicator hangs under the scene root, not under the boss. Its arrow and finger
            // are rendered children so that they have renderers to show and hide.
            bossIndicator indicator = Add<bossIndicator>("BossIndicator", c.root.transform);
            indicator.arrow = Rendered("Arrow", indicator.transform).transform;
            indicator.finger = Rendered("Finger", indicator.transform).transform;
            lc.extraTransforms = new[] { gate, control, indicator.transform };
        }

        /// <summary>
        /// Each call makes its own `Material` on the "Unlit/Texture" shader, so no two rendered
        /// objects share a material.
        /// </summary>
        static GameObject Rendered(string name, Transform parent)
        {
            GameObject go = Obj(name, parent, typeof(MeshRenderer));
            go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            return go;
        }

        /// <summary>
        /// The array keeps the argument order, which the callers assign as `campPointsInOrder`.
        /// Points are named CampPoint0, CampPoint1 and so on, each with a range of 1 to 3 and the
        /// "camppoint" tag.
        /// </summary>
        static Transform[] CampPoints(Transform parent, params Vector3[] positions)
        {
            Transform[] points = new Transform[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                points[i] = Area("CampPoint" + i, parent, positions[i], 1f, 3f).transform;
                points[i].tag = "camppoint";
            }
            return points;
        }

        // ---- the excavator: it drives at the player and shoots oil barrels and hunters out of its pipe,
        // turkey minions hang from its two spawn spots and shoot, and the beaver fetches catapult ammo
        // from the water and launches it at it ----

        static void BuildExcavatorFight(LevelContext c)
        {
            // The excavator is built before the beaver, since the beaver's helper keeps a
            // reference to its transform.
            Transform r = c.root.transform;
            rangedPosition middle = Area("MapMiddle", r, new Vector3(0f, 0f, 25f), 5f, 40f);
            Transform lookAt = At("StartLookAt", r, Vector3.zero).transform;
            c.levelController.campPointsInOrder = CampPoints(r, new Vector3(-15f, 0f, 25f), new Vector3(15f, 0f, 25f), new Vector3(0f, 0f, 45f));

            // The excavator starts at z 30, turned by `LookRotation(Vector3.back)` to face toward
            // lower z, where `StartLookAt` sits at the origin. Gravity is off on its body.
            GameObject ex = At("Excavator", r, new Vector3(0f, 0f, 30f), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
            ex.transform.rotation = Quaternion.LookRotation(Vector3.back);
            ex.layer = BossEnemyLayer;
            ex.GetComponent<Rigidbody>().useGravity = false;
            ex.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 6f);
            Character(ex, "Boss_Excavator", null);
            Transform armature = Obj("Armature", ex.transform).transform;
            // The pipe sits 4 above the armature and turns with `rotateTowardsTarget`. The muzzle
            // 1.5 in front of it is the aimer's weapon, so the barrels leave from the pipe's end.
            Transform pipe = Obj("Pipe", armature, typeof(rotateTowardsTarget)).transform;
            pipe.localPosition = new Vector3(0f, 4f, 0f);
            WeaponAimer aimer = ex.AddComponent<WeaponAimer>();
            aimer.weapon = Obj("Muzzle", pipe).transform;
            aimer.weapon.localPosition = new Vector3(0f, 0f, 1.5f);
            aimer.projectile = Prefab("Prefabs/Bosses/OilBarrel");
            // An empty array rather than null, so the aimer has a sound list with no entries.
            aimer.firingSounds = new ResLoad.SOUNDEFFCLIPS[0];
            excavatorMainControl control = ex.AddComponent<excavatorMainControl>();
            control.minionPrefab = Prefab("Prefabs/Bosses/Turkey");
            // Two kinematic bodies 2 to the left and right of the excavator, 4 up, as the spawn
            // anchors the minions hang from.
            control.spawnAnchors = new[] { Anchor("leftspawnspot", ex.transform, -2f), Anchor("rightspawnspot", ex.transform, 2f) };
            control.ragdollAimPoint = middle.transform;
            control.playerRagdollThrowPoint = At("RagdollThrowPoint", r, new Vector3(0f, 8f, 30f)).transform;
            Excavator_Boss boss = ex.AddComponent<Excavator_Boss>();
            boss.startLookAtPoint = lookAt;
            boss.mapMiddlePoint = middle.transform;
            boss.armature = armature;
            boss.frame = Obj("Frame", ex.transform).transform;
            GameObject treads = Rendered("Treads", ex.transform);
            boss.treads = treads.AddComponent<offsetmove>();
            boss.treadsTrans = treads.transform;
            boss.exhaust = Add<ParticleSystem>("Exhaust", ex.transform);
            boss.knockedOutSmoke = Add<ParticleSystem>("KnockedOutSmoke", ex.transform);
            boss.knockedOutBigBuffSmoke = Add<ParticleSystem>("KnockedOutBigBuffSmoke", ex.transform);
            boss.explosion = Add<ParticleSystem>("Explosion", ex.transform).transform;
            // The explosion object starts inactive.
            boss.explosion.gameObject.SetActive(false);
            // The boss's oil barrel is the same prefab transform the aimer fires, not a second
            // copy.
            boss.oilBarrel = aimer.projectile;
            boss.hunterProjectile = Prefab("Prefabs/Bosses/PipeHunter");
            boss.ragdollItems = new Transform[0];
            // The excavator is both the boss and the control, so slots 0 to 1 of `extraTransforms`
            // are null and the excavator's own transform.
            BossLevel(c, LevelController.BOSSLEVEL.EXCAVATOR, ex.transform, ex.transform, null);

            // the beaver's shore and the water it fetches the ammo from
            Transform shore = At("Shore", r, new Vector3(-20f, 0f, 10f)).transform;
            Transform water = At("WaterPoint", r, new Vector3(-30f, -1f, 10f)).transform;
            // The pond is a trigger box 10 by 10 on the ground plane, set 1.5 below ground and 0.5
            // below the water point, tagged "random" and given layer 4.
            GameObject pond = At("Pond", r, new Vector3(-30f, -1.5f, 10f), typeof(BoxCollider));
            pond.tag = "random";
            pond.layer = 4;
            pond.GetComponent<BoxCollider>().isTrigger = true;
            pond.GetComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
            GameObject beaver = At("Beaver", r, new Vector3(-12f, 0f, 10f), typeof(Rigidbody), typeof(BoxCollider));
            beaver.GetComponent<Rigidbody>().useGravity = false;
            beaver.GetComponent<Rigidbody>().drag = 1f;   // its AIMover's force, its speed, keeps it at its speed
            Character(beaver, "Beaver", null);
            // The beaver's animator has no clips, only "walkspeed" and the bool "jw".
            Animated(beaver, 1, new AnimationClip[0], "jw");
            beaver.AddComponent<AIMover>();
            Helper_beaver helper = beaver.AddComponent<Helper_beaver>();
            helper.boss = ex.transform;
            helper.catapultAmmoPrefab = Prefab("Prefabs/Bosses/CatapultAmmo");
            // Load points in order: the shore first, then the water point.
            helper.ammoLoadPoints = new[] { shore, water };
            helper.catapultPoints = new Transform[0];
            helper.projectilePositioner = Obj("AmmoPoint", beaver.transform).transform;
            helper.projectilePositioner.localPosition = new Vector3(0f, 1.5f, 0.5f);
            helper.ragdollItems = new Transform[0];
        }

        /// <summary>
        /// `Obj` keeps local coordinates, so the anchor sits at (x, 4, 0) relative to the boss and
        /// moves with it. Being kinematic, physics does not push it.
        /// </summary>
        static Rigidbody Anchor(string name, Transform boss, float x)
        {
            GameObject go = Obj(name, boss, typeof(Rigidbody));
            go.transform.localPosition = new Vector3(x, 4f, 0f);
            go.GetComponent<Rigidbody>().isKinematic = true;
            return go.GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Loads a registered prefab as a `Transform`. A path that has not been registered makes
        /// `Asset` throw, naming the path and "Transform".
        /// </summary>
        static Transform Prefab(string path) { return Asset<Transform>(path); }

        // ---- the lumberjack: carried in by two Lumber Georges; when both are knocked out he is set down
        // and fights with his chainsaw until he tires ----

        static void BuildLumberjackFight(LevelContext c)
        {
            // The same camp point array goes to both the level controller and the lumberjack.
            Transform r = c.root.transform;
            rangedPosition middle = Area("MapMiddle", r, new Vector3(0f, 0f, 25f), 5f, 40f);
            Transform[] camps = CampPoints(r, new Vector3(-10f, 0f, 25f), new Vector3(10f, 0f, 25f), new Vector3(0f, 0f, 40f));
            c.levelController.campPointsInOrder = camps;

            GameObject litter = At("LumberjackLitter", r, new Vector3(0f, 0f, 20f), typeof(Animator), typeof(LevelTakeOutOutObject));
            // Two carriers sit at world x -1.5 and 1.5 under the litter, at the litter's own z.
            // They are kinematic, on the boss layer and tagged "Hunter", and each can be knocked
            // out by the player.
            for (int i = 0; i < 2; i++)
            {
                GameObject george = At("Lumber_George" + i, litter.transform, new Vector3(i == 0 ? -1.5f : 1.5f, 0f, 20f), typeof(Rigidbody), typeof(BoxCollider));
                george.GetComponent<Rigidbody>().isKinematic = true;
                george.layer = BossEnemyLayer;
                george.tag = "Hunter";
                Character(george, "Lumber_George", null);
                george.AddComponent<Lumber_George_carrier>().knockOutByPlayer = true;
            }
            // The lumberjack starts as the litter's child, kinematic and with his collider and
            // `ObjectGlobalInfo` disabled. He is carried and not hittable until set down.
            GameObject lj = At("Lumberjack", litter.transform, new Vector3(0f, 0f, 20f), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
            lj.layer = BossEnemyLayer;
            lj.GetComponent<Rigidbody>().isKinematic = true;
            lj.GetComponent<Rigidbody>().useGravity = false;
            lj.GetComponent<Rigidbody>().mass = 10f;   // his force (his speed, 40) walks him at 4 a second, 12 in a charge
            lj.GetComponent<Rigidbody>().drag = 1f;
            lj.GetComponent<BoxCollider>().enabled = false;
            ObjectGlobalInfo info = Character(lj, "Boss_Lumberjack", Obj("Head", lj.transform).transform);
            info.enabled = false;
            // Three layers, the bool "getup", and one clip whose "lumberjackIsUp" event fires at
            // its last moment, 1.5.
            Animated(lj, 3, new[] { Clip("takedmg", 1.5f, ("lumberjackIsUp", 1.5f)) }, "getup");
            Lumberjack boss = lj.AddComponent<Lumberjack>();
            boss.camppoints = camps;
            boss.terrainCollider = c.ground.GetComponent<Collider>();
            boss.mapMiddlePoint = middle.transform;
            // The chainsaw sits at (0.5, 1, 1) beside him and starts inactive, with its own
            // collider and audio source.
            GameObject saw = Obj("csaw", lj.transform, typeof(BoxCollider), typeof(AudioSource));
            saw.transform.localPosition = new Vector3(0.5f, 1f, 1f);
            saw.SetActive(false);
            boss.chainsaw = saw.transform;
            // The hat is parented to the head made for the character info and kept kinematic. It
            // is the only ragdoll item.
            GameObject hat = Obj("Hat", info.head, typeof(Rigidbody), typeof(BoxCollider));
            hat.GetComponent<Rigidbody>().isKinematic = true;
            boss.ragdollItems = new[] { hat.transform };
            // the forest's boss type: ObjectToRagdoll hands the player's ragdoll to the fight's
            // excavatorMainControl (here with no minions to hang), which keeps it for the throw back
            excavatorMainControl control = At("LumberjackLevelControl", r, new Vector3(0f, 0f, 25f), typeof(excavatorMainControl)).GetComponent<excavatorMainControl>();
            control.ragdollAimPoint = middle.transform;
            control.playerRagdollThrowPoint = At("RagdollThrowPoint", r, new Vector3(0f, 8f, 25f)).transform;
            // Type EXCAVATOR, with the lumberjack as the boss and the separate control object in
            // slot 1. There is no gate.
            BossLevel(c, LevelController.BOSSLEVEL.EXCAVATOR, lj.transform, control.transform, null);
        }

        // ---- Madam: she jumps onto her altar and sweeps the arena with the gatling gun, jumps down to
        // chase the player with her pistol, or spins at them once she is down to half her health ----

        static void BuildMadamFight(LevelContext c)
        {
            Transform r = c.root.transform;
            // The altar top stands 3 high at z 30, facing toward lower z. Madam starts 10 nearer
            // the origin on the ground.
            Transform altarTop = At("AltarTop", r, new Vector3(0f, 3f, 30f)).transform;
            altarTop.rotation = Quaternion.LookRotation(Vector3.back);
            GameObject control = At("MadamLevelControl", r, new Vector3(0f, 0f, 30f), typeof(MadamLevelControl));

            GameObject madam = At("Madam", r, new Vector3(0f, 0f, 20f), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(AIMover));
            madam.transform.rotation = Quaternion.LookRotation(Vector3.back);
            madam.layer = BossEnemyLayer;
            madam.GetComponent<Rigidbody>().useGravity = false;
            Character(madam, "Boss_Madam", Obj("Head", madam.transform).transform);
            // The "jumpToAltar" event fires at 0.3 of the 0.5 jump, and "shoot" at 0.2 of the 0.4
            // shoot clip.
            Animated(madam, 3, new[]
            {
                Clip("jump", 0.5f, ("jumpToAltar", 0.3f)),
                Clip("shoot", 0.4f, ("shoot", 0.2f)),
            }, "getup");
            // The gatling gun is a child of the altar top, not of Madam, so it stays on the altar
            // while she moves.
            GameObject gun = Obj("GatlingGun", altarTop, typeof(Animator));
            gun.transform.localPosition = new Vector3(0f, 1f, 0.5f);
            GatlingGun gatling = gun.AddComponent<GatlingGun>();
            gatling.ammoSpawnpoint = Obj("AmmoSpawn", gun.transform).transform;
            gatling.ammoSpawnpoint.localPosition = new Vector3(0f, 0f, 1.5f);
            // Takes the `Rigidbody` of the bullet prefab, which `Shot` always gives one.
            gatling.projectile = Prefab("Prefabs/Bosses/GatlingBullet").GetComponent<Rigidbody>();
            gatling.muzzleBlast = Obj("MuzzleBlast", gun.transform);
            gatling.barrelSmoke = Add<ParticleSystem>("BarrelSmoke", gun.transform);
            MadamMainControl boss = madam.AddComponent<MadamMainControl>();
            // The gun and Madam refer to each other: the gun through `mControl`, Madam through
            // `gatlingGun`.
            gatling.mControl = boss;
            boss.idleAltarPosition = altarTop;
            boss.madamLevelControl = control.GetComponent<MadamLevelControl>();
            boss.gatlingGun = gun.transform;
            boss.railgun = Obj("Railgun", madam.transform).transform;
            // A trigger box with `Madam_knockOutEnemies`, inactive until she spins.
            boss.spinCollider = Obj("SpinCollider", madam.transform, typeof(BoxCollider), typeof(Madam_knockOutEnemies));
            boss.spinCollider.GetComponent<BoxCollider>().isTrigger = true;
            boss.spinCollider.SetActive(false);
            boss.obstacleRaycaster = Obj("ObstacleRaycaster", madam.transform).transform;
            boss.weapon = Obj("Pistol", madam.transform).transform;
            boss.weapon.localPosition = new Vector3(0.5f, 1.2f, 0.8f);
            // Her pistol fires the same bullet prefab as the gatling gun.
            boss.projectile = Prefab("Prefabs/Bosses/GatlingBullet");
            // The `LandingBuff` prefab is registered as an object with a `ParticleSystem`, so this
            // `GetComponent` finds one.
            boss.landingBuff = Prefab("Prefabs/Bosses/LandingBuff").GetComponent<ParticleSystem>();
            boss.landingEffectRadius = 3f;
            Transform[] items = new Transform[2];
            // Two kinematic ragdoll items on Madam: index 0 is the hat, index 1 the parasol.
            for (int i = 0; i < 2; i++)
            {
                GameObject item = Obj(i == 0 ? "Hat" : "Parasol", madam.transform, typeof(Rigidbody), typeof(BoxCollider));
                item.GetComponent<Rigidbody>().isKinematic = true;
                items[i] = item.transform;
            }
            boss.ragdollItems = items;
            MadamLevelControl levelControl = control.GetComponent<MadamLevelControl>();
            // The link goes both ways: the level control holds Madam, and Madam already holds the
            // level control.
            levelControl.madam = boss;
            // The ragdoll aim point is on the ground at z 10. The throw point is 6 high in front
            // of the altar.
            levelControl.ragdollAimPoint = At("RagdollAimPoint", r, new Vector3(0f, 0f, 10f)).transform;
            levelControl.playerRagdollThrowPoint = At("RagdollThrowPoint", r, new Vector3(0f, 6f, 30f)).transform;
            BossLevel(c, LevelController.BOSSLEVEL.MADAM, madam.transform, control.transform, null);
        }

        // ---- the arctic submarine, in three stages: it fires its minigun from behind the open gate while
        // a catapult throws rocks onto the ice; then it sails its route, fires the big gun and patrols
        // with its broadside; then it fires a last volley and sinks, and the gentleman falls onto the
        // ice ----

        static void BuildSubmarineFight(LevelContext c)
        {
            Transform r = c.root.transform;
            LevelController lc = c.levelController;
            // The sub's water is a box 100 wide and 40 deep, centred at z 40 and 1 below the
            // ground, on layer 4.
            GameObject waterGo = At("Water", r, new Vector3(0f, -1f, 40f), typeof(BoxCollider));
            waterGo.layer = 4;
            waterGo.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 40f);

            // routes: 0 the sub's way in (stage two), 1 its patrol, 2 down under the ice (stage three)
            lc.routes = new[]
            {
                Route(r, "Approach", new Vector3(0f, 0f, 40f), new Vector3(0f, 0f, 34f)),
                Route(r, "Patrol", new Vector3(-12f, 0f, 34f), new Vector3(-4f, 0f, 34f), new Vector3(4f, 0f, 34f), new Vector3(12f, 0f, 34f)),
                Route(r, "Dive", new Vector3(0f, -12f, 34f)),
            };

            // The sub is kinematic, so only code moves it. It faces toward lower z in a box 6
            // wide, 4 high and 14 long.
            GameObject sub = At("Submarine", r, new Vector3(0f, 0f, 40f), typeof(Rigidbody), typeof(BoxCollider));
            sub.transform.rotation = Quaternion.LookRotation(Vector3.back);
            sub.layer = BossEnemyLayer;
            sub.GetComponent<Rigidbody>().isKinematic = true;
            sub.GetComponent<BoxCollider>().size = new Vector3(6f, 4f, 14f);
            Character(sub, "Boss_Submarine", null);
            // Only the float "walkspeed", no bools. "fireBigGun" fires at 0.05 of its clip, and
            // "miniGunInPosition" at the end of "liftmg".
            Animated(sub, 1, new[]
            {
                Clip("firebg", 0.2f, ("fireBigGun", 0.05f)),
                Clip("liftmg", 0.5f, ("miniGunInPosition", 0.5f)),
            });
            WeaponAimer aimer = sub.AddComponent<WeaponAimer>();
            SubmarineBoss boss = sub.AddComponent<SubmarineBoss>();
            boss.cannon = Obj("BigCannon", sub.transform).transform;
            boss.cannon.localPosition = new Vector3(0f, 3f, -2f);
            // The muzzle has no offset of its own, so big gun shells leave from the cannon's own
            // position, 3 up and 2 back on the sub.
            aimer.weapon = Obj("Muzzle", boss.cannon).transform;
            aimer.projectile = Prefab("Prefabs/Bosses/BigGunShell");
            aimer.firingSounds = new ResLoad.SOUNDEFFCLIPS[0];
            boss.arcticBoss = Obj("ArcticBossInHatch", sub.transform, typeof(Animator)).transform;
            // Two health limits, the higher one first.
            boss.healthStageLimits = new[] { 200, 100 };
            boss.hatch = Obj("Hatch", sub.transform).transform;
            boss.hatch.localPosition = new Vector3(0f, 2.5f, 2f);
            // The minigun is a child of the hatch, and its two barrel points are its children, so
            // it moves with the hatch.
            boss.minigun = Obj("Minigun", boss.hatch).transform;
            Obj("Barrels", boss.minigun);
            boss.miniGunProjectileFiringPoints = new[] { Obj("Barrel0", boss.minigun).transform, Obj("Barrel1", boss.minigun).transform };
            boss.miniGunProjectile = Prefab("Prefabs/Bosses/GatlingBullet");
            boss.propeller = Obj("Propeller", sub.transform).transform;
            boss.cannons = new fireCannon[6];
            // Six broadside cannons: 0 to 2 on the left at x -3 facing left, 3 to 5 on the right
            // at x 3 facing right. Each side runs z -4, 0, 4 from `(i % 3) * 4`. For i = 4 that is
            // x 3, z 0, facing right.
            for (int i = 0; i < 6; i++)
            {
                fireCannon can = Add<fireCannon>("BroadsideCannon" + i, sub.transform);
                can.transform.localPosition = new Vector3(i < 3 ? -3f : 3f, 1f, -4f + (i % 3) * 4f);
                can.transform.localRotation = Quaternion.LookRotation(i < 3 ? Vector3.left : Vector3.right);
                can.projectile = Prefab("Prefabs/Bosses/GatlingBullet");
                boss.cannons[i] = can;
            }
            boss.waterCollider = waterGo.GetComponent<Collider>();

            // the gentleman waits in the hatch until the sub goes down
            GameObject gent = At("Gentleman", r, new Vector3(0f, 4f, 34f), typeof(Rigidbody), typeof(BoxCollider), typeof(PathFinding), typeof(AIMover));
            gent.layer = BossEnemyLayer;
            gent.GetComponent<Rigidbody>().isKinematic = true;
            gent.GetComponent<Rigidbody>().useGravity = false;
            gent.GetComponent<Rigidbody>().mass = 10f;   // his force (his speed, 40) runs him at 4 a second
            gent.GetComponent<Rigidbody>().drag = 1f;
            gent.GetComponent<PathFinding>().enabled = false;
            gent.GetComponent<AIMover>().enabled = false;
            Character(gent, "Boss_Arctic", null);
            // Two layers and one clip, whose "BossHasLanded" event fires at the end of the
            // one-second fall.
            Animated(gent, 2, new[] { Clip("fall", 1f, ("BossHasLanded", 1f)) });
            GentlemanBoss gentleman = gent.AddComponent<GentlemanBoss>();
            gentleman.runArea = Area("RunArea", r, new Vector3(0f, 0f, 20f), 2f, 10f);
            gentleman.enabled = false;

            // the gate between the ice and the sub's water, and the gates the stages blow up
            GameObject gate = At("Gate", r, new Vector3(0f, 0f, 30f), typeof(Rigidbody), typeof(BoxCollider), typeof(GateArcticBoss));
            gate.GetComponent<Rigidbody>().isKinematic = true;
            Transform gateOpen = At("GateOpen", r, new Vector3(0f, -6f, 30f)).transform;
            Transform gateClosed = At("GateClosed", r, new Vector3(0f, 0f, 30f)).transform;

            // Each stage has its own container, inactive from the start.
            Transform stage1 = Obj("StageOne", r).transform;
            stage1.gameObject.SetActive(false);
            // The catapult aims all round (`firingArch` 360). It throws a rock every 2 seconds at
            // one of two targets, 5 to each side of the middle at z 15.
            GameObject thrower = At("Catapult", r, new Vector3(-25f, 0f, 20f), typeof(ObjectGlobalInfo), typeof(objectThrower));
            WeaponAimer throwAimer = thrower.AddComponent<WeaponAimer>();
            throwAimer.weapon = Obj("Arm", thrower.transform).transform;
            throwAimer.projectile = Prefab("Prefabs/Bosses/IceRock");
            throwAimer.firingSounds = new ResLoad.SOUNDEFFCLIPS[0];
            throwAimer.firingArch = 360f;
            objectThrower throws = thrower.GetComponent<objectThrower>();
            throws.objectSpawnInterval = 2f;
            throws.barrelTargetPositions = Obj("RockTargets", r).transform;
            Area("RockTarget0", throws.barrelTargetPositions, new Vector3(-5f, 0f, 15f), 0f, 2f);
            Area("RockTarget1", throws.barrelTargetPositions, new Vector3(5f, 0f, 15f), 0f, 2f);
            StageHandler_ArcticBoss_StageOne one = lc.gameObject.AddComponent<StageHandler_ArcticBoss_StageOne>();
            // Stage one's list: its container, the catapult, the gate, the open position and the
            // first exploding gate.
            one.extraTransforms = new[] { stage1, thrower.transform, gate.transform, gateOpen, ExplodingGate(r, "IceGate1", new Vector3(-10f, 0f, 28f)) };

            Transform stage2 = Obj("StageTwo", r).transform;
            stage2.gameObject.SetActive(false);
            StageHandler_ArcticBoss_StageTwo two = lc.gameObject.AddComponent<StageHandler_ArcticBoss_StageTwo>();
            two.levelControllerRouteIndex = 0;
            // Stage two's list: its container, 8 volley points, the gate, the closed position, 4
            // patrol volley points, two float groups at x -8 and 8, the ice bridge and the second
            // exploding gate.
            two.extraTransforms = new[]
            {
                stage2, DropPoints(r, "VolleyPoints", 8), gate.transform, gateClosed, DropPoints(r, "PatrolVolleyPoints", 4),
                IceFloats(r, "IceFloatsA", -8f), IceFloats(r, "IceFloatsB", 8f),
                At("IceBridge", r, new Vector3(0f, 0f, 24f), typeof(BoxCollider)).transform, ExplodingGate(r, "IceGate2", new Vector3(10f, 0f, 28f)),
            };

            Transform stage3 = Obj("StageThree", r).transform;
            stage3.gameObject.SetActive(false);
            StageHandler_ArcticBoss_StageThree three = lc.gameObject.AddComponent<StageHandler_ArcticBoss_StageThree>();
            three.levelControllerRouteIndex = 2;
            // Stage three's list: its container, the gentleman, the gate, the closed position,
            // floats at x -14 and 14, and 8 last-volley points.
            three.extraTransforms = new[] { stage3, gent.transform, gate.transform, gateClosed, IceFloats(r, "IceFloatsC", -14f), IceFloats(r, "IceFloatsD", 14f), DropPoints(r, "LastVolleyPoints", 8) };
            // A trigger strip 20 wide across z 22 carrying stage id 2.
            StageTrigger(r, "FloatsTrigger", new Vector3(0f, 0f, 22f), 2);
            // The wave spawner starts disabled. Once enabled, it is set to 5 enemies a wave every
            // second.
            RandomWavesSpawner waves = lc.gameObject.AddComponent<RandomWavesSpawner>();
            waves.waveInterval = 1f;
            waves.enemiesPerWave = 5;
            waves.enabled = false;

            // The only fight with a gate in slot 0. The sub is both boss and control.
            BossLevel(c, LevelController.BOSSLEVEL.SUBMARINE, sub.transform, sub.transform, gate.transform);
        }

        /// <summary>
        /// Points are named after the route plus their index and all face toward lower z. The
        /// route's description is its name.
        /// </summary>
        static LevelController.Route Route(Transform r, string name, params Vector3[] points)
        {
            Transform[] ts = new Transform[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                ts[i] = At(name + i, r, points[i]).transform;
                ts[i].rotation = Quaternion.LookRotation(Vector3.back);
            }
            return new LevelController.Route { description = name, points = ts };
        }

        /// <summary>
        /// Point i sits at x -14 + 4i, z 18, with a range of 0 to 2. With 8 points the x values run
        /// -14 to 14; with 4 they run -14 to -2.
        /// </summary>
        static Transform DropPoints(Transform r, string name, int count)
        {
            Transform group = Obj(name, r).transform;
            for (int i = 0; i < count; i++) Area(name + i, group, new Vector3(-14f + i * 4f, 0f, 18f), 0f, 2f);
            return group;
        }

        /// <summary>
        /// The group sits at (x, 0, 18). Its two floes, tagged "Terrain" with box colliders, sit at
        /// world (x, -0.5, 16) and (x, -0.5, 20).
        /// </summary>
        static Transform IceFloats(Transform r, string name, float x)
        {
            Transform group = At(name, r, new Vector3(x, 0f, 18f)).transform;
            for (int i = 0; i < 2; i++) At(name + "Floe" + i, group, new Vector3(x, -0.5f, 16f + i * 4f), typeof(BoxCollider)).tag = "Terrain";
            return group;
        }

        /// <summary>
        /// Two kinematic pieces sit 1 above the gate, offset -0.5 and 0.5 in x from its world
        /// position.
        /// </summary>
        static Transform ExplodingGate(Transform r, string name, Vector3 position)
        {
            GameObject gate = At(name, r, position, typeof(BoxCollider), typeof(ExplodingGate));
            for (int i = 0; i < 2; i++)
            {
                GameObject piece = At(name + "Piece" + i, gate.transform, position + new Vector3(i - 0.5f, 1f, 0f), typeof(Rigidbody), typeof(BoxCollider));
                piece.GetComponent<Rigidbody>().isKinematic = true;
            }
            return gate.transform;
        }

        /// <summary>
        /// A trigger box 20 wide in x and 2 deep. It is the only object here with
        /// `ArcticBoss_ChangeStartPositions`, and it carries the given stage id.
        /// </summary>
        static GameObject StageTrigger(Transform r, string name, Vector3 position, int stage)
        {
            GameObject go = At(name, r, position, typeof(BoxCollider), typeof(ArcticBoss_ChangeStartPositions));
            go.GetComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<BoxCollider>().size = new Vector3(20f, 2f, 2f);
            go.GetComponent<ArcticBoss_ChangeStartPositions>().stageId = stage;
            return go;
        }

        // ---- the prefabs the fights instantiate ----

        static void RegisterBossPrefabs()
        {
            // Each path gets a factory, either a method group or a lambda, so the objects are
            // built on demand when `Prefab` loads them, not here.
            Resources.RegisterPrefab("Prefabs/Bosses/Turkey", Turkey);
            Resources.RegisterPrefab("Prefabs/Bosses/OilBarrel", () => Shot("OilBarrel", Gval.GLOBALTYPE.Oilbarrel, ProjectileController.TravelType.Linear, "Untagged"));
            Resources.RegisterPrefab("Prefabs/Bosses/PipeHunter", () => Shot("PipeHunter", Gval.GLOBALTYPE.Hunter, ProjectileController.TravelType.Linear, "Untagged"));
            Resources.RegisterPrefab("Prefabs/Bosses/TurkeyBullet", () => Shot("TurkeyBullet", Gval.GLOBALTYPE.None, ProjectileController.TravelType.Linear, "Untagged"));
            Resources.RegisterPrefab("Prefabs/Bosses/GatlingBullet", () => Shot("GatlingBullet", Gval.GLOBALTYPE.None, ProjectileController.TravelType.Linear, "Untagged"));
            Resources.RegisterPrefab("Prefabs/Bosses/IceRock", () =>
            {
                // Tagged "ThrowRock", so `Shot` leaves its collider solid rather than a trigger.
                // It explodes on collision and is heavier, at mass 20.
                GameObject rock = Shot("IceRock", Gval.GLOBALTYPE.None, ProjectileController.TravelType.Linear, "ThrowRock");
                rock.AddComponent<ArcticBossExplodeFromCollision>();
                rock.GetComponent<Rigidbody>().mass = 20f;
                return rock;
            });
            Resources.RegisterPrefab("Prefabs/Bosses/BigGunShell", () =>
            {
                // Not made through `Shot`, so the shell has no `ProjectileController` and keeps
                // its body's default gravity. Its shell and shadow are two rendered children.
                GameObject shell = Obj("BigGunShell", null, typeof(Rigidbody), typeof(BoxCollider));
                Rendered("Shell", shell.transform);
                Rendered("Shadow", shell.transform);
                shell.AddComponent<BigGunCannonBall>();
                return shell;
            });
            Resources.RegisterPrefab("Prefabs/Bosses/CatapultAmmo", () =>
            {
                // Tagged "ThrowRock" like the ice rock, but kinematic with a trigger collider, as
                // the beaver carries it.
                GameObject ammo = Obj("CatapultAmmo", null, typeof(Rigidbody), typeof(BoxCollider), typeof(catapult));
                ammo.tag = "ThrowRock";
                ammo.GetComponent<Rigidbody>().isKinematic = true;
                ammo.GetComponent<Rigidbody>().mass = 20f;
                ammo.GetComponent<BoxCollider>().isTrigger = true;
                return ammo;
            });
            Resources.RegisterPrefab("Prefabs/Bosses/LandingBuff", () => Obj("LandingBuff", null, typeof(ParticleSystem)));
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Effects/WoodBreakEffect", () => Obj("WoodBreakEffect", null, typeof(ParticleSystem)));
            // One ragdoll prefab per type, on a path from the enum's name: Turkey gives
            // "Prefabs/Ragdolls/Turkey_ragdoll". Each lambda captures its own copy `t`.
            foreach (Gval.GLOBALTYPE type in new[] { Gval.GLOBALTYPE.Turkey, Gval.GLOBALTYPE.Lumber_George, Gval.GLOBALTYPE.Boss_Madam, Gval.GLOBALTYPE.Boss_Lumberjack, Gval.GLOBALTYPE.Boss_Arctic })
            {
                Gval.GLOBALTYPE t = type;
                Resources.RegisterPrefab("Prefabs/Ragdolls/" + t + "_ragdoll", () => BossRagdoll(t));
            }
        }

        // A shot the boss weapons fire: flies straight (ProjectileController) and hurts what it enters.
        static GameObject Shot(string name, Gval.GLOBALTYPE type, ProjectileController.TravelType travel, string tag)
        {
            // A bullet-like object with no gravity on the shot layer and a speed of 25. Its
            // collider is a trigger unless the tag is "ThrowRock". Every call here passes
            // `TravelType.Linear`.
            GameObject go = Obj(name, null, typeof(Rigidbody), typeof(BoxCollider));
            go.tag = tag;
            go.layer = BossShotLayer;
            go.GetComponent<Rigidbody>().useGravity = false;
            go.GetComponent<BoxCollider>().isTrigger = tag != "ThrowRock";
            go.AddComponent<ObjectGlobalInfo>().globalType = type;
            ProjectileController pc = go.AddComponent<ProjectileController>();
            pc.travelType = travel;
            pc.speed = 25f;
            return go;
        }

        static GameObject Turkey()
        {
            // A minion on the boss layer, tagged "Hunter", with no gravity. Its gun is 0.5 up and
            // 0.5 forward, firing turkey bullets all round.
            GameObject go = Obj("Turkey", null, typeof(Rigidbody), typeof(BoxCollider));
            go.layer = BossEnemyLayer;
            go.tag = "Hunter";
            go.GetComponent<Rigidbody>().useGravity = false;
            Character(go, "Turkey", null);
            WeaponAimer aimer = go.AddComponent<WeaponAimer>();
            aimer.weapon = Obj("Gun", go.transform).transform;
            aimer.weapon.localPosition = new Vector3(0f, 0.5f, 0.5f);
            aimer.projectile = Prefab("Prefabs/Bosses/TurkeyBullet");
            aimer.firingSounds = new ResLoad.SOUNDEFFCLIPS[0];
            aimer.firingArch = 360f;
            // The hinge joint is added without a connected body here.
            go.AddComponent<HingeJoint>();
            go.AddComponent<turkeyShooter>().ragdollItems = new Transform[0];
            return go;
        }

        static GameObject BossRagdoll(Gval.GLOBALTYPE type)
        {
            // The ragdoll is named after its type and put on layer 13, in the `Ragdoll` pool.
            GameObject go = new GameObject(type + "_ragdoll");
            go.layer = 13;
            ObjectGlobalInfo info = go.AddComponent<ObjectGlobalInfo>();
            info.globalType = type;
            info.myPoolType = Gval.POOLTYPE.Ragdoll;
            Obj("Mesh", go.transform, typeof(SkinnedMeshRenderer));
            // A hierarchy of Bones, then Spine, then Head, each bone with a body and collider.
            // `bones` receives the spine first, then the head.
            info.spine = Obj("Spine", Obj("Bones", go.transform).transform, typeof(Rigidbody), typeof(BoxCollider)).transform;
            info.head = Obj("Head", info.spine, typeof(Rigidbody), typeof(BoxCollider)).transform;
            info.bones.Add(info.spine);
            info.bones.Add(info.head);
            return go;
        }
    }
}
