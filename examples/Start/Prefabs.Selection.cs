// The prefabs that the loadout's data assets name: a helper's boostModel (shown beside the character
// and on the upgrade platform) and a hat's model. The data is read when the menu scene is built, so they
// are registered with the others at the start. (The characters are in Prefabs.Levels.cs.)
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static partial class Prefabs
    {
        static partial void RegisterSelectionPrefabs()
        {
            foreach (string name in new[] { "Helpers/Helper_slomo", "Helpers/Helper_koinMagnet", "Accessories/hat_cube1", "Accessories/hat_cube2" })
            {
                string n = name.Substring(name.IndexOf('/') + 1);
                Resources.RegisterPrefab("Prefabs/" + name, () =>
                {
                    GameObject go = Obj(n, null, typeof(MeshFilter), typeof(MeshRenderer));
                    go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Mobile/VertexLit"));
                    if (n == "Helper_koinMagnet") go.AddComponent<magnet>();   // in a level it pulls the koins in (Levels.Gameplay.cs)
                    return go;
                });
            }
        }
    }
}
