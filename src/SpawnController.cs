/*
 * Global fire-rate limiter: many shooters in simplified targeting mode ask for permission before
 * firing, and only one of them is allowed a shot per permission interval.
 */
using UnityEngine;

public static class SpawnController
{
    const float permissionInterval = 0.25f;
    static float nextPermissionTime;

    public static bool requestFiringPermission()
    {
        if (Time.time < nextPermissionTime)
        {
            return false;
        }
        nextPermissionTime = Time.time + permissionInterval;
        return true;
    }
}
