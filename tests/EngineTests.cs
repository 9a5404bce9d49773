using System.Collections;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The game's MonoBehaviours run through the engine stand-in's frame loop.
    public class EngineTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts on a fresh loop and
        /// clock.
        /// </summary>
        public EngineTests() { PlayerLoop.Reset(); }

        [Fact]
        public void PingPongPositionAwakesStartsAndUpdatesTowardItsParent()
        {
            GameObject parent = new GameObject("parent");
            parent.transform.position = new Vector3(4f, 0f, -2f);
            GameObject child = new GameObject("child");
            child.transform.SetParent(parent.transform);
            child.AddComponent<PingPongPosition>();

            PlayerLoop.Run(150);

            Vector3 p = child.transform.position;
            // Horizontally the child ends at its parent's (4, -2) within 0.1; only its height
            // moves.
            Assert.InRange(p.x, 3.9f, 4.1f);
            Assert.InRange(p.z, -2.1f, -1.9f);
            Assert.InRange(p.y, 2.5f, 5f);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void TimedEventCoroutineDestroysItsObjectAfterItsLifetime()
        {
            GameObject go = new GameObject("timed");
            go.AddComponent<TimedEvent>().lifetimeSeconds = 2f;

            PlayerLoop.RunUntil(() => Time.time >= 1.9f);
            // Unity's overloaded == makes a destroyed object equal null, so this checks the object
            // still exists at 1.9 s.
            Assert.True(go != null);
            PlayerLoop.RunUntil(() => go == null, 400);
            Assert.True(go == null);
            Assert.InRange(Time.time, 2f, 3.1f);
        }

        [Fact]
        public void InactiveObjectAwakesOnlyWhenActivated()
        {
            GameObject go = new GameObject("inactive");
            go.SetActive(false);
            PingPongPosition pp = go.AddComponent<PingPongPosition>();
            GameObject parent = new GameObject("p");
            go.transform.SetParent(parent.transform);
            PlayerLoop.Run(5);
            // While the object is inactive its component has run nothing, so the position is
            // untouched.
            Assert.Equal(Vector3.zero, go.transform.position);
            go.SetActive(true);
            PlayerLoop.Run(50);
            Assert.NotEqual(0f, go.transform.position.y);
        }
    }
}
