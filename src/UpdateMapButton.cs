/*
 * Remembers the Image's starting sprite in Awake, shows it while the button is enabled, and clears
 * the Image's sprite while it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateMapButton : MonoBehaviour
{
    Sprite spriteIcon;
    Sprite spriteFrame;

    void Awake() {
        spriteFrame = GetComponent<Image>().sprite;
    }

    void OnEnable() {
        GetComponent<Image>().sprite = spriteFrame;
    }

    void OnDisable() {
        GetComponent<Image>().sprite = null;
    }
}
