// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and KeyCode: the input the Player loop injects for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Touch[] current = new Touch[0];
        static List<KeyCode> down = new List<KeyCode>();

        internal static void Begin(List<Touch> touchList, List<KeyCode> keys)
        {
            current = touchList.ToArray();
            down = new List<KeyCode>(keys);
        }

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }

        // A key of the host's "key" command is down for exactly one frame.
        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        /// <summary>
        /// In Unity, axes come from the Input Manager with smoothing, and an unknown axis name
        /// throws. Here the result is -1, 0 or 1 from the keys pressed this frame, and 0 for any
        /// other name.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal")
            {
                return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
            }
            if (axisName == "Vertical")
            {
                return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
            }
            return 0f;
        }

        static float Axis(KeyCode key, KeyCode alt)
        {
            return down.Contains(key) || down.Contains(alt) ? 1f : 0f;
        }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319
    }
}
