/*
 * Every frame, writes the frame rate to the attached Text as 1 divided by Time.deltaTime; for
 * example, 0.02 s shows as 50.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFPSText : MonoBehaviour {
    Text fpsText;

    void Start() {
        fpsText = this.GetComponent<Text>();
    }

    void Update() {
        float fps = 1.0f / Time.deltaTime;
        fpsText.text = "FPS " + fps.ToString("0.");
    }
}
