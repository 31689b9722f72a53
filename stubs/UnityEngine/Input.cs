// Stand-in for UnityEngine.Input and KeyCode: mouse button 0, pointer position and keys, set by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        X, Z
    }

    public static class Input
    {
        static bool wanted, held, down, up;
        static HashSet<KeyCode> pending = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool backButtonLeavesApp { get; set; }

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        // Host side: the button state and position take effect at the next frame's start.
        public static void SetMouseButton(bool down) => wanted = down;

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        // Down for the next frame only.
        public static void PressKey(KeyCode key) => pending.Add(key);

        internal static void BeginFrame()
        {
            down = wanted && !held;
            up = !wanted && held;
            held = wanted;
            keys = pending;
            pending = new HashSet<KeyCode>();
        }
    }
}
