/*
 * Returns the unnormalized cross product U × V, perpendicular to both inputs.
 */
using UnityEngine;

public static class Math3D {
  public static Vector3 calcNormal(Vector3 U, Vector3 V) {
    Vector3 N = new Vector3();

    N.x = (U.y * V.z) - (U.z * V.y);
    N.y = (U.z * V.x) - (U.x * V.z);
    N.z = (U.x * V.y) - (U.y * V.x);

    return N;
  }
}
