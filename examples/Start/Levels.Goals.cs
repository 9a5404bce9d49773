// The props a level holds for its goals, by the goal types of the level's first goal set (its
// ThemeInfo Challenges): knocking down structures (a fence that tips over, a hut that breaks, a tent
// that collapses), hamburgers to collect, a log wall with rocks to throw at it, and an exploding
// barrel that knocks out the enemies around it. Each prop is marked with the goal it serves, so the
// goal tip shows over it while that goal is on.
using System.Collections.Generic;
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static partial class Levels
    {
        public const int ConsumableLayer = 14;

        static void BuildGoalProps(LevelContext c)
        {
            List<Gval.CHALLENGETYPE> goals = new List<Gval.CHALLENGETYPE>();
            foreach (ThemeInfo.Challenge goal in c.level.Challenges) goals.Add(goal.challengeType);
            Transform r = c.root.transform;
            if (goals.Contains(Gval.CHALLENGETYPE.KnockDownStructure) || goals.Contains(Gval.CHALLENGETYPE.DisableSpawnArea))
            {
                Prop("Fence", r, new Vector3(-6f, 0f, 20f), Gval.CHALLENGETYPE.KnockDownStructure, typeof(Rigidbody), typeof(BoxCollider), typeof(ChallengeObject))
                    .GetComponent<ChallengeObject>().chalType = Gval.CHALLENGETYPE.KnockDownStructure;
                Hut(r, new Vector3(6f, 0f, 20f));
                GameObject tent = Prop("Tent", r, new Vector3(0f, 0f, 30f), Gval.CHALLENGETYPE.DisableSpawnArea, typeof(BoxCollider), typeof(spawnarea));
                tent.GetComponent<BoxCollider>().isTrigger = true;
                tent.GetComponent<spawnarea>().collapsable = true;
            }
            if (goals.Contains(Gval.CHALLENGETYPE.CollectHamburgers))
            {
                GameObject burger = Prop("Hamburger", r, new Vector3(-6f, 0f, 40f), Gval.CHALLENGETYPE.CollectHamburgers, typeof(Rigidbody), typeof(BoxCollider), typeof(LevelProgressCollectable));
                burger.GetComponent<ObjectGlobalInfo>().globalType = Gval.GLOBALTYPE.Hamburger;
                burger.layer = ConsumableLayer;
            }
            if (goals.Contains(Gval.CHALLENGETYPE.DestroyLogWall))
            {
                // the count shown on the wall is its first child's text
                GameObject wall = new GameObject("LogWall");
                wall.transform.SetParent(r, false);
                wall.transform.position = new Vector3(0f, 0f, 50f);
                Obj("Count", wall.transform, typeof(MeshRenderer), typeof(TextMesh));
                wall.AddComponent<BoxCollider>();
                wall.AddComponent<ObjectGlobalInfo>().highlightChallengeType = Gval.CHALLENGETYPE.DestroyLogWall;
                wall.AddComponent<BreakableLevelObject>();
                for (int i = 0; i < 2; i++)
                    Prop("Rock" + i, r, new Vector3(-2f + 4f * i, 0f, 44f), Gval.CHALLENGETYPE.NONE, typeof(Rigidbody), typeof(BoxCollider)).tag = "ThrowRock";
            }
            if (goals.Contains(Gval.CHALLENGETYPE.HitEnemies))
            {
                // its flame (child 0) burns on where it blew up
                GameObject barrel = Obj("Barrel", r, typeof(BoxCollider), typeof(ObjectGlobalInfo));
                barrel.transform.position = new Vector3(3f, 0f, 3f);
                barrel.GetComponent<BoxCollider>().isTrigger = true;
                Add<ParticleSystem>("Flame", barrel.transform).playOnAwake = false;
                barrel.AddComponent<ExplodeFromCollision>();
            }
        }

        // A prop: its model (child 0), its ObjectGlobalInfo marked with the goal it serves, and its components.
        static GameObject Prop(string name, Transform parent, Vector3 position, Gval.CHALLENGETYPE goal, params System.Type[] components)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            Obj("Model", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Mobile/VertexLit"));
            go.AddComponent<ObjectGlobalInfo>().highlightChallengeType = goal;
            foreach (System.Type t in components) go.AddComponent(t);
            return go;
        }

        // A hut that breaks into its debris when a boosted (invulnerable) character crashes into it.
        static void Hut(Transform r, Vector3 position)
        {
            GameObject hut = Prop("Hut", r, position, Gval.CHALLENGETYPE.KnockDownStructure);
            BreakableObject breakable = hut.AddComponent<BreakableObject>();
            breakable.mainColliderHolder = Obj("Collider", hut.transform, typeof(BoxCollider)).transform;
            breakable.rigidBodies = new Rigidbody[2];
            for (int i = 0; i < 2; i++)
            {
                breakable.rigidBodies[i] = Add<Rigidbody>("Debris" + i, hut.transform);
                breakable.rigidBodies[i].isKinematic = true;
            }
        }
    }
}
