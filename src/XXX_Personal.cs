/*
 * Asset type that stores one string path, ownCloudConceptPath_UI.
 */
using UnityEngine;

[System.Serializable()]
public class XXX_Personal : ScriptableObject
{
    public string ownCloudConceptPath_UI;
}
