/*
 * Exposes a scene audio asset reference for assignment in the inspector.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelControllerMenu : MonoBehaviour
{
    public SceneAudioFiles sceneAudioFileAsset;
}
