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
        public TouchPhase phase { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }

        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default, float deltaTime = 0f) : this()
        {
            this.fingerId = fingerId; this.position = position; this.phase = phase;
            this.deltaPosition = deltaPosition; this.deltaTime = deltaTime;
        }
    }

    // Unity's key codes the project uses and their numeric values.
    public enum KeyCode
    {
        Space = 32,
        A = 97, D = 100, S = 115, V = 118, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        LeftShift = 304,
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
        /// <summary>
        /// Unity reports GetKeyDown and GetKeyUp only in the one frame of the change, but here they
        /// hold one frame longer: a press set at frameCount 10 reads as down at frames 10 and 11,
        /// and no longer from frame 12.
        /// </summary>
        static bool Recent(int frame) { return frame != int.MinValue && Time.frameCount <= frame + 1; }

        public static bool GetKey(KeyCode key) { Button b = Get(key); return b != null && b.held; }
        public static bool GetKeyDown(KeyCode key) { Button b = Get(key); return b != null && Recent(b.downFrame); }
        public static bool GetKeyUp(KeyCode key) { Button b = Get(key); return b != null && Recent(b.upFrame); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

        /// <summary>
        /// Unity throws ArgumentException for an axis name not set up in its Input Manager. Here an
        /// unknown name reads 0, and nothing in this class stores an axis value, so every name
        /// reads 0.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }

        static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return KeyCode.Mouse0 + button;
        }

        // Unity's key names the project passes: "up", "down", "left", "right", "space".
        static KeyCode KeyFromName(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "space": return KeyCode.Space;
            }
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
