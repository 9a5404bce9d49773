// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode: written from Unity's documented behaviour.
// There are no devices here: the host or a test feeds the input through the stand-in-only setters (SetKey,
// SetMousePosition, SetMouseButton, SetTouches, SetAxis, SetJoystickNames). A change shows from the next frame
// on: GetKeyDown/GetKeyUp (and the button and mouse variants) are true during the one frame after the change.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Unity's key numbers, for the keys the game and the default virtual buttons use.
    public enum KeyCode
    {
        None = 0,
        Return = 13, Escape = 27, Space = 32,
        B = 98, D = 100,
        KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F10 = 291,
        LeftShift = 304, LeftControl = 306, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333,
        // Joystick N's button B is Joystick1Button0 + (N - 1) * 20 + B, up to joystick 8.
        Joystick1Button0 = 350
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];
        static string[] joystickNames = new string[0];

        // Unity's default virtual buttons (Edit > Project Settings > Input).
        static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
        {
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0, KeyCode.JoystickButton0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1, KeyCode.JoystickButton1 } },
            { "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2, KeyCode.JoystickButton2 } },
            { "Jump", new[] { KeyCode.Space, KeyCode.JoystickButton3 } },
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 } },
            { "Cancel", new[] { KeyCode.Escape, KeyCode.JoystickButton1 } },
        };

        // ---- stand-in only: feeding the input ----
        public static void SetKey(KeyCode key, bool down)
        {
            if (down == held.Contains(key)) return;
            if (down) { held.Add(key); downFrame[key] = Time.frameCount + 1; }
            else { held.Remove(key); upFrame[key] = Time.frameCount + 1; }
        }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetTouches(params Touch[] touches) { touchList = touches != null ? (Touch[])touches.Clone() : new Touch[0]; }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetJoystickNames(params string[] names) { joystickNames = names != null ? (string[])names.Clone() : new string[0]; }
        /// <summary>Releases every key and button and clears the touches, axes and mouse position.</summary>
        public static void ResetInput()
        {
            held.Clear(); downFrame.Clear(); upFrame.Clear(); axes.Clear();
            touchList = new Touch[0]; mousePosition = Vector3.zero;
        }

        // ---- Unity's API ----
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key) && Seen(downFrame, key); }
        public static bool GetKeyDown(KeyCode key) { return downFrame.TryGetValue(key, out int f) && f == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return upFrame.TryGetValue(key, out int f) && f == Time.frameCount; }
        // A key pressed between frames counts as held from the next frame on.
        static bool Seen(Dictionary<KeyCode, int> frames, KeyCode key) { return !frames.TryGetValue(key, out int f) || f <= Time.frameCount; }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        static KeyCode[] Button(string buttonName)
        {
            if (buttonName != null && buttons.TryGetValue(buttonName, out KeyCode[] keys)) return keys;
            throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }
        public static bool GetButton(string buttonName) { foreach (KeyCode k in Button(buttonName)) if (GetKey(k)) return true; return false; }
        public static bool GetButtonDown(string buttonName) { foreach (KeyCode k in Button(buttonName)) if (GetKeyDown(k)) return true; return false; }
        public static bool GetButtonUp(string buttonName) { foreach (KeyCode k in Button(buttonName)) if (GetKeyUp(k)) return true; return false; }

        // The value the host set for the axis (0 until set).
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

        public static string[] GetJoystickNames() { return (string[])joystickNames.Clone(); }

        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Length) throw new ArgumentException("Index out of bounds.");
            return touchList[index];
        }
    }
}
