/*
 * Monkey testing: draws the fake pointer of the MouseRandomizer on the "EventSystem" object.
 */
using UnityEngine;

/// <summary>
/// Draws the monkey tester's fake pointer as a white 16-pixel square centred on
/// MouseRandomizer.pointerPos, which is scaled from 0..1 to screen pixels.
/// </summary>
public class MouseRandomizerDrawer : MonoBehaviour
{
    private const float size = 16f;

    private MouseRandomizer randomizer;

    void OnGUI()
    {
        // Looked up once, and retried on each GUI call until both objects exist.
        if (randomizer == null)
        {
            GameObject eventSystem = GameObject.Find("EventSystem");
            if (eventSystem == null)
                return;
            randomizer = eventSystem.GetComponent<MouseRandomizer>();
            if (randomizer == null)
                return;
        }
        Vector2 p = randomizer.pointerPos;
        // GUI coordinates start at the top left, like pointerPos's y, so no flip is needed.
        GUI.DrawTexture(new Rect(p.x * Screen.width - size / 2, p.y * Screen.height - size / 2, size, size), Texture2D.whiteTexture);
    }
}
