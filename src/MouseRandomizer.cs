/*
 * Monkey testing (FeatureOnOff.automaticTesting): on the "EventSystem" object, a fake pointer that
 * wanders randomly over the screen; InputHandler clicks at pointerPos (0..1, y from the top).
 */
using UnityEngine;

public class MouseRandomizer : MonoBehaviour
{
    private const float speed = 0.5f;   // screens per second

    [System.NonSerialized]
    public Vector2 pointerPos = new Vector2(0.5f, 0.5f);

    private Vector2 direction;

    void Update()
    {
        direction = (direction + Random.insideUnitCircle * 0.5f).normalized;
        pointerPos += direction * speed * Time.unscaledDeltaTime;
        if (pointerPos.x < 0 || pointerPos.x > 1)
            direction.x = -direction.x;
        if (pointerPos.y < 0 || pointerPos.y > 1)
            direction.y = -direction.y;
        pointerPos.x = Mathf.Clamp01(pointerPos.x);
        pointerPos.y = Mathf.Clamp01(pointerPos.y);
    }
}
