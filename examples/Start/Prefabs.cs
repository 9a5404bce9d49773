// The prefabs that the game loads by a Resources path or holds as references, built by the host
// in code as Unity would load them from the prefab files (which are not written). Each is built the
// first time it is loaded, as an asset: in no scene, with no messages until it is instantiated.
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static class Prefabs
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
        }
    }
}
