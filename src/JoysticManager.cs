/*
 * Gamepads: added to GlobalController's GameObject. Every frame it polls the connected pads
 * (Input.GetJoystickNames) into listJoys, which always has one slot per supported pad (null when
 * not connected). pointerPos is the virtual cursor, 0..1 with y measured from the top; in menus (and
 * while paused) the left sticks move it; in a level InputHandler moves it through moveCursor.
 */
using UnityEngine;

public class JoysticManager : MonoBehaviour
{
    public static JoysticManager instance;

    private const int maxJoysticks = 4;
    private const float cursorSpeed = 0.75f;    // screens per second at full stick

    [System.NonSerialized]
    public JoystickData[] listJoys = new JoystickData[maxJoysticks];

    [System.NonSerialized]
    public int numJoystics;

    [System.NonSerialized]
    public Vector2 pointerPos = new Vector2(0.5f, 0.5f);

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        string[] names = Input.GetJoystickNames();
        numJoystics = 0;
        Vector2 stick = Vector2.zero;
        for (int i = 0; i < listJoys.Length; i++)
        {
            bool connected = names != null && i < names.Length && !string.IsNullOrEmpty(names[i]);
            if (!connected)
            {
                listJoys[i] = null;
                continue;
            }
            if (listJoys[i] == null)
                listJoys[i] = new JoystickData(i);
            listJoys[i].update();
            numJoystics++;
            stick.x += listJoys[i].getButton(JoystickData.JoystickButtons.StickLeft_X);
            stick.y += listJoys[i].getButton(JoystickData.JoystickButtons.StickLeft_Y);
        }
        if (numJoystics > 0 && (GloFu.isMenuScene || (Gval.mainContScript != null && Gval.mainContScript.paused)))
            moveCursor(stick);
    }

    public bool backPressed()
    {
        for (int i = 0; i < listJoys.Length; i++)
        {
            if (listJoys[i] != null && (listJoys[i].getButtonDown(JoystickData.JoystickButtons.Button_Back)
                || listJoys[i].getButtonDown(JoystickData.JoystickButtons.Button_B)))
                return true;
        }
        return false;
    }

    public void moveCursor(Vector2 input)
    {
        input.x = Mathf.Clamp(input.x, -1, 1);
        input.y = Mathf.Clamp(input.y, -1, 1);
        pointerPos += input * cursorSpeed * Time.unscaledDeltaTime;
        pointerPos.x = Mathf.Clamp01(pointerPos.x);
        pointerPos.y = Mathf.Clamp01(pointerPos.y);
    }
}
