// Stand-in for the engine's Input: touches, mouse and keys as the caller feeds them (Press/Release/SetTouches); "down"/"up" last one frame.
using System.Collections.Generic;
using System.Linq;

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
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6, Menu = 319
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static Touch[] touches => touchList.ToArray();
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];
        // The touches seen during the next frame.
        public static void SetTouches(params Touch[] value) => touchList = value ?? new Touch[0];

        // Holds a key (or mouse button as KeyCode.Mouse0 + n) down from now on.
        public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Matches only the lowercased enum name ("leftshift", "mouse0"), not the engine's "left
        /// shift" or "mouse 0"; an unknown name gives false here, where the engine throws.
        /// </summary>
        public static bool GetKey(string name) => held.Any(k => k.ToString().ToLowerInvariant() == name);
        public static bool GetKeyDown(string name) => down.Any(k => k.ToString().ToLowerInvariant() == name);
        public static bool GetKeyUp(string name) => up.Any(k => k.ToString().ToLowerInvariant() == name);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => held.Count > 0;

        /// <summary>
        /// Touches are cleared every frame, so a finger held down must be set again each frame; the
        /// engine keeps reporting it until it lifts.
        /// </summary>
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            touchList = new Touch[0];
        }
        internal static void ResetAll()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
