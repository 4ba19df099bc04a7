// Stand-in for Unity's static services (UnityEngine): time, screen, device, application, logging,
// immediate-mode GUI and input. The example sets the screen, the device and the input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, fixedTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        internal static void Reset() { time = deltaTime = fixedTime = 0f; fixedDeltaTime = 0.02f; timeScale = 1f; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static float dpi { get; internal set; }
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;

        /// <summary>The device's screen, as the example is told it.</summary>
        public static void Set(int screenWidth, int screenHeight, float screenDpi)
        {
            width = screenWidth;
            height = screenHeight;
            dpi = screenDpi;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel = "Generic Android";
    }

    public static class Application
    {
        public static int loadedLevel { get { return Engine.loadedLevel; } }
        /// <summary>Loads the level at the end of the frame that asks for it.</summary>
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void OpenURL(string url) { Engine.Print("Open URL: " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("Log: " + message); }
        public static void LogError(object message) { Engine.Print("Error: " + message); }
    }

    /// <summary>
    /// Immediate-mode GUI: each frame's labels and buttons are kept for `look`; a button is clicked
    /// when the pointer went down and came up inside it.
    /// </summary>
    public static class GUI
    {
        public struct Drawn
        {
            public Rect rect;
            public string text;
            public bool button;
        }

        static List<Drawn> s_frame = new List<Drawn>();
        public static List<Drawn> lastFrame = new List<Drawn>();

        internal static void Reset() { s_frame = new List<Drawn>(); lastFrame = new List<Drawn>(); }
        internal static void BeginFrame() { s_frame = new List<Drawn>(); }
        internal static void EndFrame() { lastFrame = s_frame; }

        public static void Label(Rect position, string text)
        {
            s_frame.Add(new Drawn { rect = position, text = text });
        }

        public static bool Button(Rect position, string text)
        {
            s_frame.Add(new Drawn { rect = position, text = text, button = true });
            return Input.s_released && position.Contains(Input.GuiPoint(Input.s_pressPosition)) && position.Contains(Input.GuiPoint(Input.mousePosition));
        }
    }

    public enum KeyCode { None, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, A, D, S, W, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, LeftShift }

    /// <summary>Finger 0 as the mouse pointer, in screen pixels from the bottom-left, and this frame's key presses.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool s_down;
        internal static bool s_released;
        internal static Vector3 s_pressPosition;
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) { return button == 0 && s_down; }
        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }

        public static void Press(float x, float y) { mousePosition = new Vector3(x, y, 0); s_pressPosition = mousePosition; s_down = true; }
        public static void MoveTo(float x, float y) { mousePosition = new Vector3(x, y, 0); }
        public static void Release() { if (s_down) s_released = true; s_down = false; }
        public static void PressKey(KeyCode key) { s_keys.Add(key); }
        internal static Vector2 GuiPoint(Vector3 p) { return new Vector2(p.x, Screen.height - p.y); }
        internal static void EndFrame() { s_keys.Clear(); s_released = false; }
        internal static void Reset() { EndFrame(); s_down = false; mousePosition = Vector3.zero; }
    }
}
