// The clips whose events the game's code waits for, as the prefab files hold them: a character's boost
// clip (the bison's fear: its event sends the enemies fleeing) and the multiplayer end panel with its
// "play" clip (the stands come in, the winner's fireworks), and the part of an animator controller that
// a bool starts.
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The transitions of an animator controller that a bool starts, which the stand-in's Animator leaves
    /// out (it plays a clip for a trigger or Play): when the bool of one of these states' names turns on,
    /// the Animator plays that state.
    /// </summary>
    public class BoolStates : MonoBehaviour
    {
        public string[] states = new string[0];
        bool[] on;

        void Update()
        {
            Animator anim = GetComponent<Animator>();
            if (on == null) on = new bool[states.Length];
            for (int i = 0; i < states.Length; i++)
            {
                bool now = anim.GetBool(states[i]);
                if (now && !on[i]) anim.Play(states[i]);
                on[i] = now;
            }
        }
    }

    public static partial class Prefabs
    {
        static AnimationClip Clip(string name, float length, string eventName, float at)
        {
            return new AnimationClip { name = name, length = length, events = new[] { new AnimationEvent { functionName = eventName, time = at } } };
        }

        // The clips of a character's boost whose events do its work: the bison's fear (the bool "boost",
        // held for the boost's duration) roars once, sending the enemies fleeing (Boost.fearEvent).
        static AnimationClip[] BoostClips(GameObject character)
        {
            if (character.name != "Character_Bison") return null;
            character.AddComponent<BoolStates>().states = new[] { "boost" };
            return new[] { Clip("boost", 1f, "fearEvent", 0.3f) };
        }
    }
}
