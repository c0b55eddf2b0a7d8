// Stand-in for UnityEngine (Unity 4 engine API): Input (keys and mouse, fed by the host) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_prevHeld = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        // 手机平放时的重力方向
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
        public static bool multiTouchEnabled { get; set; }
        public static bool anyKey { get { return s_held.Count > 0; } }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_held.Contains(key) && !s_prevHeld.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_held.Contains(key) && s_prevHeld.Contains(key); }

    }
}
