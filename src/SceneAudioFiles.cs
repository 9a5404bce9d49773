using UnityEngine;

public class SceneAudioFiles : MonoBehaviour {
	// usage: this is a hack where the main game is able to preload these sound, 
	// which will prevent the problems with audio overload upon loading new scene/level

	public ResLoad.SOUNDEFFCLIPS[] sceneAudioClips;
}
