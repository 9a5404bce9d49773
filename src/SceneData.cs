/*
 * Serializable snapshots of a Unity Transform, and of a prefab path paired with one, for storing
 * scene objects.
 */
using UnityEngine;

[System.Serializable]
public struct TransformData
{
    public Vector3Data pos;
    public Vector3Data scale;
    public QuaternionData rot;
    /// <summary>
    /// Position and rotation are taken in world space, but scale is local.
    /// </summary>
    public TransformData(Transform tr)
    {
        pos = new Vector3Data(tr.position);
        scale = new Vector3Data(tr.localScale);
        rot = new QuaternionData(tr.rotation);
    }
}

[System.Serializable]
public struct BasicPrefab
{
    public TransformData transformData;
    public string prefabPath;

    public BasicPrefab(Transform tr, string prefabPath)
    {
        transformData = new TransformData(tr);
        this.prefabPath = prefabPath;
    }
}
