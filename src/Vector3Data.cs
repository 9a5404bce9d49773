/*
 * Serializable copy of a Vector3 (plain floats) for the BinaryFormatter scene saves.
 */
using UnityEngine;

[System.Serializable]
public struct Vector3Data
{
    public float x;
    public float y;
    public float z;

    public Vector3Data(Vector3 v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }

    public Vector3 toVector3()
    {
        return new Vector3(x, y, z);
    }
}
