// Stand-in for the Unity engine's Input: keys, mouse buttons, mouse axes and touches, all set by
// the host between steps. Not the engine itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static bool[] mouse = new bool[3], mouseDown = new bool[3];
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static List<Touch> touchList = new List<Touch>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static bool GetMouseButton(int button) { return mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        /// <summary>
        /// A name the host never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis not set up in the input settings.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }

        // What the host sets: it holds until the host changes it; "down" counts for the next step.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) pressed.Add(key);
            if (!down) held.Remove(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (down && !mouse[button]) mouseDown[button] = true;
            mouse[button] = down;
        }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static void SetTouch(int fingerId, Vector2 position, bool down)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            Touch touch = new Touch { fingerId = fingerId, position = position, phase = down ? TouchPhase.Began : TouchPhase.Ended };
            if (i < 0 && down) touchList.Add(touch);
            else if (i >= 0 && !down) touchList[i] = new Touch { fingerId = fingerId, position = touchList[i].position, phase = TouchPhase.Ended };
        }

        internal static void EndStep()
        {
            pressed.Clear();
            mouseDown = new bool[3];
            axes.Clear();
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended);
            // After a step every remaining touch becomes Stationary in this stub, whereas Unity
            // reports Moved when a finger's position changes.
            touchList = touchList.Select(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary }).ToList();
        }

        internal static void Clear()
        {
            held.Clear();
            mouse = new bool[3];
            EndStep();
        }
    }
}
