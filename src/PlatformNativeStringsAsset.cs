/*
 * Asset of ResLoad (nativeStringsAsset) for texts shown by the platform itself; nothing in the game
 * reads from it.
 */
using UnityEngine;

public class PlatformNativeStringsAsset : ScriptableObject
{
}
