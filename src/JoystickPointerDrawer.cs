/*
 * Draws the gamepad's virtual cursor (JoysticManager.pointerPos, y from the top like GUI space)
 * while gamepads are connected; GlobalController enables and disables it.
 */
using UnityEngine;

public class JoystickPointerDrawer : MonoBehaviour
{
    private const float size = 24f;

    void OnGUI()
    {
        if (JoysticManager.instance == null)
            return;
        Vector2 p = JoysticManager.instance.pointerPos;
        GUI.DrawTexture(new Rect(p.x * Screen.width - size / 2, p.y * Screen.height - size / 2, size, size), Texture2D.whiteTexture);
    }
}
