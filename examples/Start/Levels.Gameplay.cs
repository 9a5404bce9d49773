// The boosts, helpers and pickups of the levels: the prefabs that the boost data names and the
// pickups a level scene holds.
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static partial class Levels
    {
        static partial void BuildGameplay(LevelContext c)
        {
        }

        internal static void RegisterGameplayPrefabs()
        {
        }
    }
}
