// Stand-in for Unity's Input (engine not available here): keys, axes, buttons, mouse and touches are set by the start.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        /// <summary>
        /// With no setter, deltaPosition can never be set and always reads as zero in this stub,
        /// while Unity reports how far the touch moved since the last frame.
        /// </summary>
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly HashSet<string> s_buttons = new HashSet<string>();
        static readonly HashSet<string> s_buttonsDown = new HashSet<string>();
        static readonly HashSet<string> s_buttonsUp = new HashSet<string>();
        static readonly bool[] s_mouse = new bool[3];
        static readonly bool[] s_mouseDown = new bool[3];
        static readonly bool[] s_mouseUp = new bool[3];
        static Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled = true;

        // ---- the start's setters ----

        public static void PressKey(KeyCode key)
        {
            if (s_keys.Add(key)) s_keysDown.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (s_keys.Remove(key)) s_keysUp.Add(key);
        }

        public static void SetMouse(Vector3 position, int button, bool held)
        {
            mousePosition = position;
            if (button < 0 || button >= s_mouse.Length || s_mouse[button] == held) return;
            s_mouse[button] = held;
            if (held) s_mouseDown[button] = true;
            else s_mouseUp[button] = true;
        }

        public static void PressButton(string buttonName)
        {
            if (s_buttons.Add(buttonName)) s_buttonsDown.Add(buttonName);
        }

        public static void ReleaseButton(string buttonName)
        {
            if (s_buttons.Remove(buttonName)) s_buttonsUp.Add(buttonName);
        }

        public static void SetTouches(Touch[] touches) { s_touches = touches ?? new Touch[0]; }

        // ---- what the game reads ----

        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }

        public static float GetAxis(string axisName)
        {
            float v;
            // An axis that was never set reads as 0 in this stub, while Unity throws an
            // ArgumentException for an axis name that is not set up in the input settings.
            return s_axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        /// <summary>
        /// A button name that was never pressed just reads as false here, while Unity throws an
        /// ArgumentException for a button name that is not set up in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) { return s_buttons.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return s_buttonsDown.Contains(buttonName); }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_mouseUp[button]; }

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        // ---- host ----

        internal static void EndFrame()
        {
            s_keysDown.Clear();
            s_keysUp.Clear();
            s_buttonsDown.Clear();
            s_buttonsUp.Clear();
            for (int i = 0; i < 3; i++) s_mouseDown[i] = s_mouseUp[i] = false;
        }

        internal static void Reset()
        {
            EndFrame();
            s_keys.Clear();
            s_axes.Clear();
            s_buttons.Clear();
            for (int i = 0; i < 3; i++) s_mouse[i] = false;
            s_touches = new Touch[0];
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
