// Stand-in for the Unity engine: Time, Debug, Input, Screen, Cursor and Application.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta, scale = 1f, fixedDelta = 0.02f;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return inFixedStep ? fixedDelta : scaledDelta; } }
        public static float fixedDeltaTime { get { return fixedDelta; } }
        public static float timeScale
        {
            get { return scale; }
            // Only negative values are refused. The upper bound of 100 in the message is not
            // checked here, unlike Unity.
            set { if (value < 0f) Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); else scale = value; }
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            scaledDelta = dt * scale; time += scaledDelta;
        }
        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = scaledDelta = 0f;
            frameCount = 0; scale = 1f; fixedDelta = 0.02f; inFixedStep = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum KeyCode
    {
        Escape,
        A, D, S, W,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Mouse0
    }

    // Input state for each frame comes from the host (SetKey, SetMouseButton, SetMousePosition);
    // Down and Up are true only in the frame of the change.
    public static class Input
    {
        static HashSet<KeyCode> wanted = new HashSet<KeyCode>(), now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static Vector3 wantedMouse;
        public static Vector3 mousePosition { get; private set; }

        public static void SetKey(KeyCode key, bool down) { if (down) wanted.Add(key); else wanted.Remove(key); }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetMousePosition(Vector3 position) { wantedMouse = position; }

        internal static void BeginFrame()
        {
            before = now;
            now = new HashSet<KeyCode>(wanted);
            mousePosition = wantedMouse;
        }
        internal static void Reset()
        {
            wanted.Clear(); now.Clear(); before.Clear();
            wantedMouse = mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) { return now.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !before.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal") return Axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
            if (axisName == "Vertical") return Axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }
        static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
        {
            return (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, unlike Unity, which reports the actual window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
    }
}
