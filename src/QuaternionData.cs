/*
 * Serializable copy of a Quaternion (plain floats) for the BinaryFormatter scene saves.
 */
using UnityEngine;

[System.Serializable]
public struct QuaternionData
{
    public float x;
    public float y;
    public float z;
    public float w;

    public QuaternionData(Quaternion q)
    {
        x = q.x;
        y = q.y;
        z = q.z;
        w = q.w;
    }

    public Quaternion toQuaternion()
    {
        return new Quaternion(x, y, z, w);
    }
}
