// Stand-in for UnityEngine.Input: no keys pressed, no touches, unless set through the public setters (setKey, setTouches, setAxis, mousePosition).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> _downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> _upFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static Touch[] _touches = new Touch[0];
        static readonly bool[] _mouse = new bool[3];

        /// <summary>Presses or releases a key; GetKeyDown/GetKeyUp answer true during the next frame run.</summary>
        public static void setKey(KeyCode key, bool pressed)
        {
            int frame = HostLoop.frameCount + 1;
            if (pressed && _held.Add(key)) _downFrame[key] = frame;
            else if (!pressed && _held.Remove(key)) _upFrame[key] = frame;
        }
        public static void setAxis(string axisName, float value) { _axes[axisName] = value; }
        public static void setTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }
        public static void setMouseButton(int button, bool pressed) { _mouse[button] = pressed; }

        static bool isFrame(Dictionary<KeyCode, int> d, KeyCode key) { return d.TryGetValue(key, out int f) && f == HostLoop.frameCount; }

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return isFrame(_downFrame, key); }
        public static bool GetKeyUp(KeyCode key) { return isFrame(_upFrame, key); }
        /// <summary>
        /// Parses the enum member name, ignoring case, and an unknown name gives false; Unity uses
        /// its own key names such as "left shift" and throws ArgumentException for an unknown one.
        /// </summary>
        public static bool GetKey(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKey(k); }
        public static bool GetKeyDown(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k); }
        public static bool GetMouseButton(int button) { return _mouse[button]; }
        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true in the frame the button went
        /// down; setMouseButton only changes the held state.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return _axes.TryGetValue(axisName, out float v) ? v : 0f; }
        /// <summary>
        /// Gives the same value as GetAxis here; Unity's GetAxis smooths keyboard and joystick
        /// input, while GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool anyKey { get { return _held.Count > 0; } }
        public static bool anyKeyDown { get { foreach (KeyCode k in _held) if (GetKeyDown(k)) return true; return false; } }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static string inputString { get; set; } = string.Empty;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111,
        P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, LeftCommand = 310, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
