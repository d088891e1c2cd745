// Stand-in for the Unity engine: Input, set by the player (Down and Up are true for the one frame after the change).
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
        Menu = 319
    }

    public static class Input
    {
        private static readonly Dictionary<object, bool> Pressed = new Dictionary<object, bool>();
        private static readonly Dictionary<object, int> Changed = new Dictionary<object, int>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Unity's Input has no setters and reads the devices; in this stub the mouse position,
        /// buttons and keys change only through these calls.
        /// </summary>
        public static void SetMousePosition(Vector3 screenPos)
        {
            mousePosition = screenPos;
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            Set(button, pressed);
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            Set(key, pressed);
        }

        public static bool GetMouseButton(int button) => Is(button);
        public static bool GetMouseButtonDown(int button) => Is(button) && ChangedNow(button);
        public static bool GetMouseButtonUp(int button) => !Is(button) && ChangedNow(button);
        public static bool GetKey(KeyCode key) => Is(key);
        public static bool GetKeyDown(KeyCode key) => Is(key) && ChangedNow(key);
        public static bool GetKeyUp(KeyCode key) => !Is(key) && ChangedNow(key);

        private static void Set(object input, bool pressed)
        {
            if (Is(input) != pressed)
            {
                Pressed[input] = pressed;
                Changed[input] = Time.frameCount + 1;
            }
        }

        private static bool Is(object input) => Pressed.TryGetValue(input, out bool pressed) && pressed;

        private static bool ChangedNow(object input) => Changed.TryGetValue(input, out int frame) && frame == Time.frameCount;
    }
}
