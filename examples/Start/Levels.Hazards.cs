// The enemies and hazards of the levels, as the level scenes and the prefabs they spawn would hold
// them: the spots the enemies of a level's config spawn at (tagged "SPEnemy") and the camp points
// they walk to, and the enemy prefabs that the level data names (registered with the other prefabs
// at the start, since the data is read when the menu scene is built).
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
        public const int EnemyLayer = 9, ProjectileLayer = 10;

        static partial void BuildHazards(LevelContext c)
        {
            Transform r = c.root.transform;
            // ragdolls hand their clean-up coroutine to the ObjectToRagdoll of the scene
            Obj("Ragdolls", r, typeof(ObjectToRagdoll));
            // the enemies of the level's config spawn at these spots, away from the player's start
            for (int i = 0; i < 4; i++)
            {
                GameObject spot = Obj("SpawnPointEnemy" + i, r);
                spot.tag = "SPEnemy";
                spot.transform.position = Quaternion.Euler(0f, 45f + 90f * i, 0f) * new Vector3(0f, 0f, 16f);
            }
        }

        internal static void RegisterHazardPrefabs()
        {
            Resources.RegisterPrefab("Prefabs/Projectiles/Arrow", Arrow);
            Resources.RegisterPrefab("Prefabs/Enemies/Hunter", Hunter);
            Resources.RegisterPrefab("Prefabs/Ragdolls/Hunter_ragdoll", () => EnemyRagdoll("Hunter"));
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

        // A hunter: walks with its AIMover and, within reach, draws an arrow into its hand; the
        // "shoot" clip throws it (the animation event throwProjectile of its WeaponAimer).
        static GameObject Hunter()
        {
            GameObject go = Body("Hunter", EnemyLayer, new Vector3(0.8f, 2f, 0.8f));
            go.tag = "Hunter";
            ObjectGlobalInfo info = Info(go, Gval.GLOBALTYPE.Hunter, "Hunter");
            info.myModel = Rendered<SkinnedMeshRenderer>("Model", go.transform);
            Skeleton(info);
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
            go.AddComponent<Enemy>().targetingMask = 1 << TerrainLayer;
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
            GameObject go = new GameObject(type + "_ragdoll");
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
