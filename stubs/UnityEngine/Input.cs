// Stand-in of the Unity engine (headless): Input reads the touches and key presses that the host (or a
// test) gives for the next frame; the player loop clears them at the end of that frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] frame_touches = new Touch[0];
        static readonly HashSet<KeyCode> keys_down = new HashSet<KeyCode>();

        // The host: the touches of the next frame, and a key pressed in it.
        public static void SetTouches(params Touch[] touches) { frame_touches = touches; }
        public static void PressKey(KeyCode key) { keys_down.Add(key); }
        internal static void EndFrame() { frame_touches = new Touch[0]; keys_down.Clear(); }

        public static int touchCount { get { return frame_touches.Length; } }
        public static Touch[] touches { get { return (Touch[])frame_touches.Clone(); } }
        public static Touch GetTouch(int index) { return frame_touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keys_down.Contains(key); }
    }
}
