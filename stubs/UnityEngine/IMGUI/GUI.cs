// Stand-in for Unity's UnityEngine.GUI: controls at given rects, groups, and the state an OnGUI call draws with (matrix, color, enabled, skin). Nothing is rendered: UnityEngine.IMGUI.GUIDriver records the controls and answers the tap.
namespace UnityEngine
{
    /// <summary>
    /// Controls report themselves to GUIDriver.Control, which decides whether a button or toggle
    /// was hit, and a hit Toggle returns the flipped value. The drawing state is static; ResetState
    /// restores it before each OnGUI call, and an unset skin falls back to one shared default
    /// GUISkin.
    /// </summary>
    public class GUI
    {
        static GUISkin s_DefaultSkin;
        static GUISkin s_Skin;
        static Matrix4x4 s_Matrix = Matrix4x4.identity;
        static Color s_Color = Color.white;
        static bool s_Enabled = true;

        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null)
                {
                    if (s_DefaultSkin == null)
                    {
                        s_DefaultSkin = new GUISkin();
                    }
                    s_Skin = s_DefaultSkin;
                }
                return s_Skin;
            }
            set { s_Skin = value; }
        }

        public static Matrix4x4 matrix
        {
            get { return s_Matrix; }
            set { s_Matrix = value; }
        }

        public static Color color
        {
            get { return s_Color; }
            set { s_Color = value; }
        }

        public static bool enabled
        {
            get { return s_Enabled; }
            set { s_Enabled = value; }
        }

        // What Unity resets before each OnGUI call.
        internal static void ResetState()
        {
            s_Skin = null;
            s_Matrix = Matrix4x4.identity;
            s_Color = Color.white;
            s_Enabled = true;
        }

        public static void Label(Rect position, string text)
        {
            Label(position, new GUIContent(text), skin.label);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Label(position, new GUIContent(text), style);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            UnityEngine.IMGUI.GUIDriver.Control("Label", position, content, style, null, false, null);
        }

        public static void Box(Rect position, string text)
        {
            Box(position, new GUIContent(text), skin.box);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Box(position, new GUIContent(text), style);
        }

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            UnityEngine.IMGUI.GUIDriver.Control("Box", position, content, style, null, false, null);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return UnityEngine.IMGUI.GUIDriver.Control("Button", position, new GUIContent(text), style, null, true, null);
        }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            bool hit = UnityEngine.IMGUI.GUIDriver.Control("Toggle", position, new GUIContent(text), style, null, true, value ? "on" : "off");
            return hit ? !value : value;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            DrawTexture(position, image, ScaleMode.StretchToFill);
        }

        /// <summary>
        /// scaleMode is ignored, whereas Unity uses it to fit the texture into the rect.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            if (image != null)
            {
                UnityEngine.IMGUI.GUIDriver.Control("Texture", position, new GUIContent(), GUIStyle.none, image, false, null);
            }
        }

        public static void BeginGroup(Rect position)
        {
            UnityEngine.IMGUI.GUIDriver.PushClip(position, Vector2.zero);
        }

        public static void EndGroup()
        {
            UnityEngine.IMGUI.GUIDriver.PopClip();
        }
    }
}
