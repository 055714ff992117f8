// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: no device is read; a test or host sets the state through the Set* methods added here.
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
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }

        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default, float deltaTime = 0f, int tapCount = 1) : this()
        {
            this.fingerId = fingerId; this.position = position; this.phase = phase;
            this.deltaPosition = deltaPosition; this.deltaTime = deltaTime; this.tapCount = tapCount;
        }
    }

    // Unity's key codes and their numeric values.
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        // A button or key keeps its held state until set again; its down/up flag shows during the frame it was set in and the next one.
        class Button { public bool held; public int downFrame = int.MinValue, upFrame = int.MinValue; }
        static readonly Dictionary<KeyCode, Button> s_Keys = new Dictionary<KeyCode, Button>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool mousePresent { get; private set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        static Button Get(KeyCode key) { Button b; s_Keys.TryGetValue(key, out b); return b; }
        static bool Recent(int frame) { return frame != int.MinValue && Time.frameCount <= frame + 1; }

        public static bool GetKey(KeyCode key) { Button b = Get(key); return b != null && b.held; }
        public static bool GetKeyDown(KeyCode key) { Button b = Get(key); return b != null && Recent(b.downFrame); }
        public static bool GetKeyUp(KeyCode key) { Button b = Get(key); return b != null && Recent(b.upFrame); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

        public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }

        static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return KeyCode.Mouse0 + button;
        }

        // Unity's key names: "a", "1", "up", "space", "left shift", "[2]" for keypad, "f1" ...
        static KeyCode KeyFromName(string name)
        {
            string n = name.ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "enter": return KeyCode.KeypadEnter;
                case "escape": return KeyCode.Escape;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "delete": return KeyCode.Delete;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
            }
            if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 12) return KeyCode.F1 + (f - 1);
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int m) && m >= 0 && m <= 6) return KeyCode.Mouse0 + m;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- State set by a test or host (not part of Unity's API).
        public static void SetKey(KeyCode key, bool pressed)
        {
            Button b = Get(key);
            if (b == null) s_Keys[key] = b = new Button();
            if (pressed && !b.held) b.downFrame = Time.frameCount;
            if (!pressed && b.held) b.upFrame = Time.frameCount;
            b.held = pressed;
        }
        public static void SetMouseButton(int button, bool pressed) { SetKey(MouseKey(button), pressed); }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetTouches(params Touch[] touches) { s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
        // Back to no key, button, touch or axis input and the mouse at the origin.
        public static void ResetInputState()
        {
            s_Keys.Clear(); s_Axes.Clear(); s_Touches = new Touch[0];
            mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero;
            mousePresent = true; multiTouchEnabled = true; simulateMouseWithTouches = true;
        }
    }
}
