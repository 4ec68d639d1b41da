// A stand-in for the Unity engine (see the README): input that the host sets, the immediate-mode
// GUI that keeps what each frame drew, and the screen and player settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's input, immediate-mode GUI and screen settings for a host that presses keys,
    /// clicks buttons or types text. Key-down, key-up, the GUI click and typed text are cleared at
    /// the matching EndFrame, and each frame's GUI calls are copied to GUI.drawn when the frame
    /// ends.
    /// </summary>
    public enum KeyCode { None, W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, RightShift, Escape, Mouse0, Mouse1 }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
        internal static void EndFrame() { down.Clear(); up.Clear(); }

        /// <summary>Host: presses a key, or a mouse button as Mouse0/Mouse1, and holds it.</summary>
        public static void Press(KeyCode key) { held.Add(key); down.Add(key); }
        /// <summary>Host: lets a key go.</summary>
        public static void Release(KeyCode key) { held.Remove(key); up.Add(key); }
        /// <summary>Host: clicks a mouse button at a screen point (origin bottom left) this frame.</summary>
        public static void Click(Vector3 position, int button = 0)
        {
            mousePosition = position;
            down.Add(KeyCode.Mouse0 + button);
        }
        /// <summary>Host: sets "Mouse X", "Mouse Y" or "Mouse ScrollWheel".</summary>
        public static void SetAxis(string axis, float value) => axes[axis] = value;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);

        public static float GetAxis(string axis)
        {
            float Pair(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2) =>
                (GetKey(plus) || GetKey(plus2) ? 1 : 0) - (GetKey(minus) || GetKey(minus2) ? 1 : 0);
            if (axis == "Horizontal") return Pair(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
            if (axis == "Vertical") return Pair(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
            // Horizontal and Vertical jump straight to -1, 0 or 1 from the held keys, where Unity
            // smooths them over time. An axis name that was never set gives 0 here, while Unity
            // reports an error.
            return axes.TryGetValue(axis, out float v) ? v : 0;
        }
    }

    public class GUI
    {
        /// <summary>What one GUI call drew.</summary>
        public class Drawn
        {
            public Rect rect;
            public string text;
            public Texture image;
            public Color color;
        }

        /// <summary>What the last frame drew, in order.</summary>
        public static readonly List<Drawn> drawn = new List<Drawn>();
        static List<Drawn> frame = new List<Drawn>();
        static string clicked, typed;

        public static Color color = Color.white;
        public static int depth;
        public static Matrix4x4 matrix;

        internal static void Reset() { drawn.Clear(); frame.Clear(); clicked = typed = null; }
        internal static void BeginFrame() { frame.Clear(); color = Color.white; depth = 0; matrix = new Matrix4x4(); }
        internal static void EndFrame()
        {
            drawn.Clear(); drawn.AddRange(frame);
            clicked = typed = null;
        }

        /// <summary>Host: the button with this text is clicked in the next frame.</summary>
        public static void ClickButton(string text) => clicked = text;
        /// <summary>Host: this is typed into the text field in the next frame.</summary>
        public static void Type(string text) => typed = text;
        /// <summary>Host: the texts the last frame drew.</summary>
        public static List<string> Texts() => drawn.Where(d => d.text != null).Select(d => d.text).ToList();

        static void Add(Rect rect, string text, Texture image) => frame.Add(new Drawn { rect = rect, text = text, image = image, color = color });

        public static void Label(Rect rect, string text) => Add(rect, text, null);
        public static bool Button(Rect rect, string text)
        {
            Add(rect, text, null);
            return text == clicked;
        }
        public static string TextField(Rect rect, string text)
        {
            text = typed ?? text;
            Add(rect, text, null);
            return text;
        }
        public static void DrawTexture(Rect rect, Texture image) => Add(rect, null, image);
    }

    public static class GUIUtility
    {
        /// <summary>
        /// The pivot is ignored and only the angle is added, unlike Unity, which rotates GUI.matrix
        /// around the pivot point.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivot) => GUI.matrix.rotation += angle;
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static readonly Resolution[] modes =
        {
            new Resolution { width = 800, height = 600, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static int width = 1280, height = 720;
        public static bool fullScreen = true;
        public static bool lockCursor
        {
            get => Cursor.lockState == CursorLockMode.Locked;
            set => Cursor.lockState = value ? CursorLockMode.Locked : CursorLockMode.None;
        }
        public static Resolution[] resolutions => modes.ToArray();
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        internal static void Reset() { width = 1280; height = 720; fullScreen = true; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class QualitySettings
    {
        internal static int level = 3;
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary and are lost when the process ends, unlike Unity,
        /// which keeps them between runs.
        /// </summary>
        internal static Dictionary<string, float> values = new Dictionary<string, float>();
        public static float GetFloat(string key) => values.TryGetValue(key, out float v) ? v : 0;
        public static void SetFloat(string key, float value) => values[key] = value;
    }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1;
    }
}
