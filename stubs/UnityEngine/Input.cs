// Stands in for Unity's Input. There is no device and no finger touches: a test presses keys with
// Input.SimulateKeyDown and holds the mouse button with Input.SimulateMouse; the engine's frame
// loop calls Input.NextFrame at the end of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        static Vector3 pointer;
        static bool held;

        public static Vector3 mousePosition { get { return pointer; } }

        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        public static bool GetMouseButton(int button) { return button == 0 && held; }

        // Stand-in: the left button pressed (or released) with the pointer at a screen position.
        public static void SimulateMouse(Vector3 position, bool pressed)
        {
            pointer = position;
            held = pressed;
        }

        public static bool GetKeyDown(KeyCode key) { lock (down) return down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { lock (down) return up.Contains(key); }

        // Stand-in: a tap of the key. GetKeyDown is true during the next frame and
        // GetKeyUp during the frame after it.
        public static void SimulateKeyDown(KeyCode key) { lock (down) down.Add(key); }

        // Stand-in: called by the engine at the end of each frame.
        public static void NextFrame()
        {
            lock (down)
            {
                up.Clear();
                up.UnionWith(down);
                down.Clear();
            }
        }

        // Stand-in: called by Engine.Reset.
        public static void Reset()
        {
            lock (down)
            {
                down.Clear();
                up.Clear();
            }
            held = false;
        }
    }
}
