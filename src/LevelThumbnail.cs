/*
 * Defines a level thumbnail component whose start, setup and click methods have empty bodies.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelThumbnail : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{

	}

  public void setup (RectTransform levelPanel, int levelIndex)
  {
    
  }

  public void thumbnailClicked()
  {
    
  }
}
