/*
 * Prefabs needed only in levels, in the asset Resources/XFiles/IngameAssets that ResLoad loads when
 * a level starts loading (ResLoad.ingameAssets).
 */
using UnityEngine;

public class IngameAssets : ScriptableObject
{
    public enum IngameAsset_Prefab
    {
        MainCameraIcons = 0,
    }

    public Transform[] prefabs;     // indexed by IngameAsset_Prefab

    // the prefab; loads the asset at once if its background load has not finished
    public static Transform getPrefab(IngameAsset_Prefab id)
    {
        ResLoad resLoad = ResLoad.instance;
        if (resLoad.ingameAssets == null)
            resLoad.stillLoading_ingameAssets();
        if (resLoad.ingameAssets == null)
            resLoad.loadImmediate_ingameAssets();
        return resLoad.ingameAssets.prefabs[(int)id];
    }
}
