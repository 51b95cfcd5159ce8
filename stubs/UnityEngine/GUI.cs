// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, GUISkin, TextAnchor; engine not
// available here): nothing is drawn; the texts of each OnGUI pass are recorded and buttons are clicked by caption.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4,
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public bool stretchWidth = true;
        public bool stretchHeight;
        public float fixedWidth;
        public float fixedHeight;
        public int fontSize;
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle textArea = new GUIStyle();
        public GUIStyle verticalSlider = new GUIStyle();
        public GUIStyle verticalSliderThumb = new GUIStyle();
    }

    public static class GUI
    {
        static List<string> s_drawing = new List<string>();
        static List<string> s_clicks = new List<string>();

        // Texts of the last finished OnGUI pass: Label, Box, TextArea and Button captions in call order.
        public static List<string> Shown = new List<string>();

        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public static int depth;

        // GUIMain sets it; nothing is drawn here, so it is not kept.
        public static GUISkin skin
        {
            set { }
        }

        // Host hooks: the engine loop wraps every OnGUI pass in these.
        public static void BeginFrame()
        {
            s_drawing = new List<string>();
            color = contentColor = Color.white;
            depth = 0;
        }

        public static void EndFrame()
        {
            Shown = s_drawing;
        }

        // The next GUI.Button with this caption returns true, once.
        public static void Click(string caption)
        {
            s_clicks.Add(caption);
        }

        // Host hook for EngineHost.Reset.
        public static void Reset()
        {
            s_drawing = new List<string>();
            s_clicks.Clear();
            Shown = new List<string>();
            BeginFrame();
        }

        static void Record(string text)
        {
            if (!string.IsNullOrEmpty(text))
                s_drawing.Add(text);
        }

        public static void Label(Rect position, string text)
        {
            Record(text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record(text);
        }

        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            Record(text);
            return text;
        }

        public static bool Button(Rect position, string text)
        {
            Record(text);
            return s_clicks.Remove(text);
        }

        // A picture button is clicked by its texture's name.
        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            return image != null && s_clicks.Remove(image.name);
        }

        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb)
        {
            return value;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
        }
    }
}
