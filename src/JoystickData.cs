/*
 * State of one gamepad, polled once a frame by JoysticManager. Buttons hold a frame counter
 * (0 up, 1 pressed this frame, > 1 held), axes their value in [-1, 1]. Buttons are read as
 * KeyCode.Joystick<n>Button<i>, axes from the input axes "Joy<n>Axis<k>" (Axis1/2 left stick,
 * 3 triggers, 4/5 right stick, 6/7 d-pad).
 */
using UnityEngine;

public class JoystickData
{
    public enum JoystickButtons
    {
        Button_A = 0,
        Button_B,
        Button_X,
        Button_Y,
        Button_ShoulderL,
        Button_ShoulderR,
        Button_Back,
        Button_Start,
        Button_StickL,
        Button_StickR,
        Button_Guide,
        Dpad_X = 11,
        Dpad_Y,
        TriggerL,
        TriggerR,
        StickLeft_X = 15,
        StickLeft_Y,
        StickRight_X = 17,
        StickRight_Y,
        COUNT
    }

    private const int buttonsPerJoystick = 20;
    private const int firstAxis = (int)JoystickButtons.Dpad_X;

    public float[] arrData = new float[(int)JoystickButtons.COUNT];
    public float[] arrDataLast = new float[(int)JoystickButtons.COUNT];

    private readonly int joystickNumber;        // 1-based, as Unity numbers them
    private readonly string[] axisNames = new string[(int)JoystickButtons.COUNT];

    public JoystickData(int joystickIndex)
    {
        joystickNumber = joystickIndex + 1;
        string prefix = "Joy" + joystickNumber + "Axis";
        axisNames[(int)JoystickButtons.StickLeft_X] = prefix + 1;
        axisNames[(int)JoystickButtons.StickLeft_Y] = prefix + 2;
        axisNames[(int)JoystickButtons.TriggerL] = prefix + 3;
        axisNames[(int)JoystickButtons.TriggerR] = prefix + 3;
        axisNames[(int)JoystickButtons.StickRight_X] = prefix + 4;
        axisNames[(int)JoystickButtons.StickRight_Y] = prefix + 5;
        axisNames[(int)JoystickButtons.Dpad_X] = prefix + 6;
        axisNames[(int)JoystickButtons.Dpad_Y] = prefix + 7;
    }

    public void update()
    {
        System.Array.Copy(arrData, arrDataLast, arrData.Length);

        for (int i = 0; i < firstAxis; i++)
        {
            KeyCode key = KeyCode.Joystick1Button0 + (joystickNumber - 1) * buttonsPerJoystick + i;
            arrData[i] = Input.GetKey(key) ? arrData[i] + 1 : 0;
        }
        for (int i = firstAxis; i < arrData.Length; i++)
        {
            arrData[i] = Input.GetAxis(axisNames[i]);
        }
        // one axis carries both triggers: left negative, right positive
        arrData[(int)JoystickButtons.TriggerL] = Mathf.Max(0, -arrData[(int)JoystickButtons.TriggerL]);
        arrData[(int)JoystickButtons.TriggerR] = Mathf.Max(0, arrData[(int)JoystickButtons.TriggerR]);
    }

    public float getButton(JoystickButtons b)
    {
        return arrData[(int)b];
    }

    public bool getButtonDown(JoystickButtons b)
    {
        return arrData[(int)b] == 1;
    }

    public bool getButtonUp(JoystickButtons b)
    {
        return arrData[(int)b] == 0 && arrDataLast[(int)b] > 0;
    }
}
