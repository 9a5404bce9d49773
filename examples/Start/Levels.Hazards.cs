// The enemies and hazards of the levels, as the level scenes and the prefabs they spawn would hold
// them. Every level scene has the spots where the enemies of its level config spawn (tagged
// "SPEnemy", away from the player's start) and the ObjectToRagdoll that runs the clean-up of the
// knocked-out; the forest's first level also holds a route with a snowmobile spawner, a rolling
// rock with its driver, a speed totem and a slime totem (EffectCasters) and an icy patch. The
// enemy prefabs that the level data names are registered with the other prefabs at the start,
// since the data is read when the menu scene is built.
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static partial class Prefabs
    {
        // The prefabs that the level data names (Levels.Hazards.cs, Levels.Gameplay.cs).
        static partial void RegisterLevelPlayPrefabs()
        {
            Levels.RegisterHazardPrefabs();
            Levels.RegisterGameplayPrefabs();
        }
    }

    public static partial class Levels
    {
        public const int EnemyLayer = 9, ProjectileLayer = 10, PartLayer = 16, VehicleLayer = 17;
        const string HazardLevel = "Forest_1";

        static partial void BuildHazards(LevelContext c)
        {
            Transform r = c.root.transform;
            // ragdolls hand their clean-up coroutine to the ObjectToRagdoll of the scene
            Obj("Ragdolls", r, typeof(ObjectToRagdoll));
            for (int i = 0; i < 4; i++)
            {
                GameObject spot = Obj("SpawnPointEnemy" + i, r);
                spot.tag = "SPEnemy";
                spot.transform.position = Quaternion.Euler(0f, 45f + 90f * i, 0f) * new Vector3(0f, 0f, 16f);
            }
            // where the catapult of a defence stage stands (LevelController puts it there)
            c.levelController.defenceObjectPoint = Obj("DefenceObjectPoint", r).transform;
            c.levelController.defenceObjectPoint.position = new Vector3(0f, 0f, -8f);
            if (c.scene != HazardLevel) return;

            // the camp points that enemies entering the arena make for first
            Transform[] camps = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                camps[i] = Obj("CampPoint" + i, r).transform;
                camps[i].position = Quaternion.Euler(0f, 90f * i, 0f) * new Vector3(0f, 0f, 10f);
            }
            c.levelController.campPointsInOrder = camps;

            // a route across the level, which the snowmobiles take
            Transform[] route = { Obj("RouteStart", r).transform, Obj("RouteEnd", r).transform };
            route[0].position = new Vector3(-30f, 0f, 20f);
            route[1].position = new Vector3(30f, 0f, 20f);
            c.levelController.routes = new[] { new LevelController.Route { description = "across", points = route } };
            SnowmobileSpawner spawner = Add<SnowmobileSpawner>("SnowmobileSpawner", r);
            spawner.SnowmobilePrefab = Asset<Transform>("Prefabs/Vehicles/Snowmobile");
            spawner.spawnDelay = 20f;

            RollingRock(r);
            Watchtower(r);

            // the totems, each within its own area
            Totem(r, "TotemSpeedBuff", Gval.GLOBALTYPE.TotemSpeedBuff, new Vector3(-12f, 0f, -12f), 2f,
                "{\"type\": 2, \"value\": 1.5, \"duration\": 1.5, \"canActivateWithoutTarget\": false, \"modelPrefabs\": []}");
            Totem(r, "TotemSlime", Gval.GLOBALTYPE.TotemSlime, new Vector3(12f, 0f, -12f), 20f,
                "{\"type\": 6, \"value\": 1, \"duration\": 0, \"canActivateWithoutTarget\": true, \"modelPrefabs\": [\"Prefabs/Enemies/SlimeGroup\"]}");
            Totem(r, "TotemSpawn", Gval.GLOBALTYPE.Totem_spawn, new Vector3(-12f, 0f, 12f), 5f,
                "{\"type\": 5, \"value\": 1, \"duration\": 0, \"canActivateWithoutTarget\": true, \"modelPrefabs\": [\"Prefabs/Enemies/Caveman\"]}");

            // an icy patch that makes the character slip
            GameObject ice = Obj("IcePatch", r, typeof(BoxCollider));
            ice.tag = "slips";
            ice.transform.position = new Vector3(0f, 0f, 30f);
            ice.GetComponent<BoxCollider>().isTrigger = true;
            ice.GetComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
            ice.AddComponent<slipSurface>().surfaceType = (GeneralConfigsAsset.SURFACETYPE)2;
        }

        // A barrel rolling round its roll points with an ogre on top, entering from its spawn point.
        static void RollingRock(Transform r)
        {
            Transform[] points = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                points[i] = Obj("RollPoint" + i, r).transform;
                points[i].position = Quaternion.Euler(0f, 120f * i, 0f) * new Vector3(0f, 0f, 25f);
            }
            Transform spawn = Obj("RockSpawnPoint", r).transform;
            spawn.position = new Vector3(0f, 0f, -40f);
            GameObject go = Body("Forestrock", EnemyLayer, new Vector3(2f, 2f, 2f));
            go.tag = "Vehicle";
            go.GetComponent<Rigidbody>().drag = 4.5f;   // its push of 0.3 a step rolls it at 3 a second
            go.transform.SetParent(r, false);
            go.transform.position = spawn.position;
            Rendered<MeshRenderer>("Roller", go.transform);
            Info(go, Gval.GLOBALTYPE.Forestrock, "Forestrock").myModel = go.GetComponentInChildren<MeshRenderer>();
            go.AddComponent<DmgObj>().damage = 15f;
            GameObject driver = Body("Ogre", EnemyLayer, new Vector3(1f, 2f, 1f));
            driver.transform.SetParent(go.transform, false);
            driver.transform.localPosition = new Vector3(0f, 2f, 0f);
            driver.GetComponent<Rigidbody>().isKinematic = true;
            ObjectGlobalInfo driverInfo = Info(driver, Gval.GLOBALTYPE.Ogre, null);
            driverInfo.myModel = Rendered<SkinnedMeshRenderer>("Model", driver.transform);
            Skeleton(driverInfo);
            rollingRock rock = go.AddComponent<rollingRock>();
            rock.rollPoints = points;
            rock.mySpawnPoint = spawn;
            rock.driver = driver.transform;
            rock.defaultSpeed = 0.3f;
            rock.defaultRotationSpeed = 1.5f;
        }

        // A watchtower: its aim point patrols the lookout points and, with the player in sight,
        // follows it and lobs a shell at it from the top of the tower.
        static void Watchtower(Transform r)
        {
            GameObject go = Obj("Watchtower", r);
            go.transform.position = new Vector3(25f, 0f, -25f);
            WatchtowerLaser tower = go.AddComponent<WatchtowerLaser>();
            tower.laserStart = Obj("LaserStart", go.transform).transform;
            tower.laserStart.localPosition = new Vector3(0f, 10f, 0f);
            tower.lookoutPoints = Obj("LookoutPoints", r).transform;
            for (int i = 0; i < 3; i++)
                Obj("Lookout" + i, tower.lookoutPoints).transform.position = new Vector3(4f * i - 4f, 0f, 6f);
            tower.PrefabProjectile = Asset<Transform>("Prefabs/Projectiles/Shell");
            tower.maskHit = 1 << TerrainLayer;
            tower.playerMask = 1 << Prefabs.PlayerLayer;
            tower.minRange = 5f;
            tower.playerSpotRange = 12f;
        }

        // A totem: an EffectCaster over its area (rangedPosition), with the holder its tank model is
        // put under (child 0), and a trigger the player breaks its pickups with.
        static void Totem(Transform r, string name, Gval.GLOBALTYPE type, Vector3 position, float interval, string effect)
        {
            GameObject go = Obj(name, r, typeof(BoxCollider));
            go.transform.position = position;
            go.GetComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);
            Obj("Holder", go.transform);
            Info(go, type, null);
            rangedPosition area = go.AddComponent<rangedPosition>();
            area.maxRange = 12f;
            area.minRange = 3f;
            EffectCaster caster = go.AddComponent<EffectCaster>();
            caster.effects = new[] { JsonUtility.FromJson<Effect>(effect) };
            caster.destroyableObjects = new Transform[0];
            caster.triggerObjects = new Transform[0];
            caster.checkEffectInterval = interval;
            caster.spawnObjectsCountMultiplier = 0;
        }

        internal static void RegisterHazardPrefabs()
        {
            Resources.RegisterPrefab("Prefabs/Projectiles/Arrow", Arrow);
            Resources.RegisterPrefab("Prefabs/Projectiles/Shell", Shell);
            Resources.RegisterPrefab("Prefabs/Enemies/Hunter", Hunter);
            Resources.RegisterPrefab("Prefabs/Enemies/Caveman", Caveman);
            Resources.RegisterPrefab("Prefabs/Vehicles/Snowmobile", Snowmobile);
            Resources.RegisterPrefab("Prefabs/Enemies/SlimeGroup", SlimeGroup);
            Resources.RegisterPrefab("Prefabs/Enemies/Slime", Slime);
            foreach (string type in new[] { "Hunter", "Caveman", "Ogre", "Snowmobile" })
            {
                string t = type;
                Resources.RegisterPrefab("Prefabs/Ragdolls/" + t + "_ragdoll", () => EnemyRagdoll(t));
            }
            // the totems' tank models by theme (THEME names), whole and in pieces
            foreach (ThemeInfo.THEME theme in new[] { ThemeInfo.THEME.FOREST, ThemeInfo.THEME.WILDWEST, ThemeInfo.THEME.ARCTIC, ThemeInfo.THEME.ORIENTAL })
            {
                Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Totems/Slimetank_" + theme, SlimeTank);
                Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Totems/Slimetank_destroyed_" + theme, SlimeTankPieces);
            }
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Totems/DefenceObject", DefenceObject);
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Totems/Defence_ORIENTAL", Catapult);
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/targetindicator_holder", () =>
            {
                bossIndicator indicator = Add<bossIndicator>("targetindicator_holder", null);
                indicator.arrow = Rendered<SpriteRenderer>("Arrow", indicator.transform).transform;
                return indicator.gameObject;
            });
            foreach (string effect in new[] { "SlimeDeathEffect", "CloneDeathEffect" })
            {
                string e = effect;
                Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Effects/" + e, () => Obj(e, null, typeof(ParticleSystem)));
            }
        }

        static T Rendered<T>(string name, Transform parent) where T : Renderer
        {
            T r = Add<T>(name, parent);
            r.sharedMaterial = new Material(Shader.Find("Mobile/VertexLit"));
            return r;
        }

        // A body of the collider-and-rigidbody kind enemies have.
        static GameObject Body(string name, int layer, Vector3 size)
        {
            GameObject go = Obj(name, null, typeof(Rigidbody), typeof(BoxCollider));
            go.layer = layer;
            go.GetComponent<BoxCollider>().center = new Vector3(0f, size.y / 2f, 0f);
            go.GetComponent<BoxCollider>().size = size;
            return go;
        }

        static ObjectGlobalInfo Info(GameObject go, Gval.GLOBALTYPE type, string characterInfo)
        {
            ObjectGlobalInfo info = go.AddComponent<ObjectGlobalInfo>();
            info.globalType = type;
            if (characterInfo != null) info.myCharacterInfo = Asset<CharacterInfoAsset>("XFiles/" + characterInfo);
            return info;
        }

        // An animator whose clips, played when a trigger of their name is set, send their events.
        static Animator Animated(GameObject go, params (string clip, float length, string evt, float at)[] clips)
        {
            AnimationClip[] list = new AnimationClip[clips.Length];
            AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[clips.Length + 1];
            parameters[0] = new AnimatorControllerParameter { name = "walkspeed", type = AnimatorControllerParameterType.Float };
            for (int i = 0; i < clips.Length; i++)
            {
                list[i] = new AnimationClip { name = clips[i].clip, length = clips[i].length };
                if (clips[i].evt != null) list[i].events = new[] { new AnimationEvent { functionName = clips[i].evt, time = clips[i].at } };
                parameters[i + 1] = new AnimatorControllerParameter { name = clips[i].clip, type = AnimatorControllerParameterType.Trigger };
            }
            Animator anim = go.AddComponent<Animator>();
            anim.runtimeAnimatorController = new RuntimeAnimatorController(list, null, parameters);
            return anim;
        }

        // The arrow hunters shoot: a trigger on the projectile layer that flies straight.
        static GameObject Arrow()
        {
            GameObject go = Body("Arrow", ProjectileLayer, new Vector3(0.1f, 0.1f, 0.8f));
            go.tag = "Arrow";
            go.GetComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<Rigidbody>().useGravity = false;
            Info(go, Gval.GLOBALTYPE.Arrow, null);
            Rendered<MeshRenderer>("Model", go.transform);
            ProjectileController p = go.AddComponent<ProjectileController>();
            p.speed = 25f;
            p.damage = 15;
            p.offset = 0.5f;
            return go;
        }

        // The watchtower's shell: lobbed in an arc, it bursts where it lands and hurts the player
        // within its blast.
        static GameObject Shell()
        {
            GameObject go = Body("Shell", ProjectileLayer, new Vector3(0.4f, 0.4f, 0.4f));
            go.GetComponent<BoxCollider>().isTrigger = true;
            Info(go, Gval.GLOBALTYPE.Cannonball, null);
            Rendered<MeshRenderer>("Model", go.transform);
            ProjectileController p = go.AddComponent<ProjectileController>();
            p.travelType = ProjectileController.TravelType.Arc_fixedSpeed;
            p.damageType = ProjectileController.DamageType.Explosion;
            p.speed = 20f;
            p.damage = 20;
            p.explosionRadius = 4f;
            return go;
        }

        // A body of the hunters' kind, with its skinned model and skeleton.
        static ObjectGlobalInfo Walker(string name, Gval.GLOBALTYPE type)
        {
            GameObject go = Body(name, EnemyLayer, new Vector3(0.8f, 2f, 0.8f));
            go.tag = "Hunter";
            go.GetComponent<Rigidbody>().drag = 1f;   // its mover's force, its speed, keeps it at its speed
            ObjectGlobalInfo info = Info(go, type, name);
            info.myModel = Rendered<SkinnedMeshRenderer>("Model", go.transform);
            Skeleton(info);
            return info;
        }

        // A hunter: walks with its AIMover and, within reach, draws an arrow into its hand; the
        // "shoot" clip throws it (the animation event throwProjectile of its WeaponAimer).
        static GameObject Hunter()
        {
            ObjectGlobalInfo info = Walker("Hunter", Gval.GLOBALTYPE.Hunter);
            GameObject go = info.gameObject;
            go.AddComponent<AIMover>();
            Animated(go, ("shoot", 0.5f, "throwProjectile", 0.3f));
            WeaponAimer aimer = go.AddComponent<WeaponAimer>();
            aimer.weapon = Obj("Bow", go.transform).transform;
            aimer.weapon.localPosition = new Vector3(0.3f, 1.2f, 0.3f);
            aimer.throwingHand = Obj("Hand", go.transform).transform;
            aimer.throwingHand.localPosition = new Vector3(0.3f, 1.4f, 0.2f);
            aimer.waitForFiringCommand = true;
            aimer.projectile = Asset<Transform>("Prefabs/Projectiles/Arrow");
            aimer.firingSounds = new ResLoad.SOUNDEFFCLIPS[0];
            aimer.multifireWeapons = new Transform[0];
            Enemy enemy = go.AddComponent<Enemy>();
            enemy.targetingMask = 1 << TerrainLayer;
            enemy.ragdollItems = new Transform[0];
            return go;
        }

        // A caveman: runs at the player and, within reach, charges (EnemyBoost: dust flies, its club
        // hurts) and swings ("shoot").
        static GameObject Caveman()
        {
            ObjectGlobalInfo info = Walker("Caveman", Gval.GLOBALTYPE.Caveman);
            GameObject go = info.gameObject;
            info.extraTransforms = new[] { Add<ParticleSystem>("ChargeDust", go.transform).transform };
            go.AddComponent<AIMover>();
            Animated(go, ("shoot", 0.5f, null, 0f));
            Enemy enemy = go.AddComponent<Enemy>();
            enemy.targetingMask = 1 << TerrainLayer;
            enemy.ragdollItems = new Transform[0];
            EnemyBoost boost = go.AddComponent<EnemyBoost>();
            boost.dmbobj = Obj("Club", go.transform, typeof(BoxCollider), typeof(DmgObj)).GetComponent<DmgObj>();
            return go;
        }

        // A snowmobile: drives at the player along the sight line (its AIMover), hurts what it
        // runs into (DmgObj) and comes apart (its parts) when it is knocked out.
        static GameObject Snowmobile()
        {
            GameObject go = Body("Snowmobile", VehicleLayer, new Vector3(1.5f, 1.2f, 3f));
            go.tag = "Vehicle";
            go.GetComponent<Rigidbody>().drag = 1f;
            ObjectGlobalInfo info = Info(go, Gval.GLOBALTYPE.Snowmobile, "Snowmobile");
            info.myModel = Rendered<MeshRenderer>("Model", go.transform);
            Transform parts = Obj("Parts", go.transform).transform;
            for (int i = 0; i < 2; i++)
            {
                GameObject part = Obj("Part" + i, parts, typeof(Rigidbody), typeof(BoxCollider));
                part.layer = PartLayer;
                part.GetComponent<Rigidbody>().isKinematic = true;
                part.GetComponent<BoxCollider>().enabled = false;
            }
            go.AddComponent<AIMover>();
            go.AddComponent<DmgObj>().damage = 20f;
            Vehicle v = go.AddComponent<Vehicle>();
            v.targetingMask = (1 << Prefabs.PlayerLayer) | (1 << TerrainLayer);
            v.colli = go.GetComponent<BoxCollider>();
            v.ragdollItems = new[] { parts };
            return go;
        }

        // A group of slimes round their leader, which wanders about where the totem put it.
        static GameObject SlimeGroup()
        {
            SlimeController group = Add<SlimeController>("SlimeGroup", null);
            group.slimePrefab = Asset<Transform>("Prefabs/Enemies/Slime");
            group.slimeCount = 3;
            return group.gameObject;
        }

        // A slime: grows in, keeps its place round the leader and jumps at the player in reach.
        static GameObject Slime()
        {
            GameObject go = Body("Slime", EnemyLayer, new Vector3(1f, 1f, 1f));
            go.GetComponent<BoxCollider>().enabled = false;
            go.GetComponent<Rigidbody>().isKinematic = true;
            Rendered<MeshRenderer>("Model", go.transform);
            Info(go, Gval.GLOBALTYPE.TotemSlime_spawn, null).myModel = go.GetComponentInChildren<MeshRenderer>();
            Slime_entity slime = go.AddComponent<Slime_entity>();
            slime.seeDistance = 8f;
            slime.slimeDeathEffect = Asset<Transform>("Prefabs/GeneralPrefabs/Effects/SlimeDeathEffect");
            return go;
        }

        // A totem's tank: the model (child 0), and two pickups (children 1 and 2) that sink when
        // the player breaks the trigger (their child 0) on them.
        static GameObject SlimeTank()
        {
            GameObject go = new GameObject("Slimetank");
            Rendered<MeshRenderer>("Tank", go.transform);
            for (int i = 0; i < 2; i++)
            {
                GameObject pickup = Obj("Pickup" + i, go.transform, typeof(MoveObjectToPosition));
                pickup.GetComponent<MoveObjectToPosition>().enabled = false;
                pickup.transform.localPosition = new Vector3(i == 0 ? -1f : 1f, 1f, 0f);
                Obj("Trigger", pickup.transform);
            }
            return go;
        }

        // The tank in pieces, which fly apart.
        static GameObject SlimeTankPieces()
        {
            GameObject go = new GameObject("Slimetank_destroyed");
            ExplodeObject explode = go.AddComponent<ExplodeObject>();
            explode.objectsToExplode = new Transform[3];
            for (int i = 0; i < 3; i++) explode.objectsToExplode[i] = Rendered<MeshRenderer>("Piece" + i, go.transform).transform;
            return go;
        }

        // The catapult of a defence stage: an EffectCaster that builds it piece by piece (under its
        // holder, child 0) and, when it stands, throws its rock at the hunters' base.
        static GameObject DefenceObject()
        {
            GameObject go = Obj("DefenceObject", null);
            Obj("Holder", go.transform);
            Info(go, Gval.GLOBALTYPE.DefenceObject, null);
            go.AddComponent<rangedPosition>().maxRange = 10f;
            EffectCaster caster = go.AddComponent<EffectCaster>();
            caster.effects = new[] { JsonUtility.FromJson<Effect>("{\"type\": 4, \"value\": 1, \"duration\": 0, \"modelPrefabs\": []}") };
            caster.destroyableObjects = new Transform[0];
            caster.triggerObjects = new Transform[0];
            caster.checkEffectInterval = 1f;
            return go;
        }

        // The catapult's pieces; the tenth is the throwing arm, holding its rock.
        static GameObject Catapult()
        {
            GameObject go = new GameObject("Defence_ORIENTAL");
            for (int i = 0; i < 10; i++)
            {
                Transform piece = Rendered<MeshRenderer>(i < 9 ? "Piece" + i : "ThrowingArm", go.transform).transform;
                piece.gameObject.AddComponent<BoxCollider>();
                piece.localPosition = new Vector3(i % 3 - 1f, i / 3, 0f);
            }
            GameObject rock = Obj("Rock", go.transform.GetChild(9), typeof(Rigidbody), typeof(BoxCollider));
            rock.GetComponent<Rigidbody>().isKinematic = true;
            rock.SetActive(false);
            return go;
        }

        // The bones a ragdoll copies its pose from: Bones/Spine/Head.
        static void Skeleton(ObjectGlobalInfo info)
        {
            info.spine = Obj("Spine", Obj("Bones", info.transform).transform, typeof(Rigidbody), typeof(BoxCollider)).transform;
            info.spine.localPosition = new Vector3(0f, 1f, 0f);
            info.head = Obj("Head", info.spine, typeof(Rigidbody), typeof(BoxCollider)).transform;
            info.head.localPosition = new Vector3(0f, 0.8f, 0f);
            info.bones.Add(info.spine);
            info.bones.Add(info.head);
        }

        // What a knocked-out enemy turns into (GGval finds it by the name "<type>_ragdoll").
        static GameObject EnemyRagdoll(string type)
        {
            GameObject go = new GameObject(type + "_ragdoll", typeof(Rigidbody));
            go.layer = 13;   // Ragdoll
            ObjectGlobalInfo info = go.AddComponent<ObjectGlobalInfo>();
            info.globalType = (Gval.GLOBALTYPE)System.Enum.Parse(typeof(Gval.GLOBALTYPE), type);
            info.myPoolType = Gval.POOLTYPE.Ragdoll;
            Rendered<SkinnedMeshRenderer>("Mesh", go.transform);
            Skeleton(info);
            return go;
        }
    }
}
