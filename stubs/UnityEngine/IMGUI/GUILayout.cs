// Stand-in for Unity's UnityEngine.GUILayout: controls placed by the layout (see GUILayoutUtility), drawn and clicked through GUI.
namespace UnityEngine
{
    public class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
            Label(new GUIContent(text), GUI.skin.label, options);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Label(new GUIContent(text), style, options);
        }

        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Label(GUILayoutUtility.ContentRect(content, style, options), content, style);
        }

        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIContent content = new GUIContent(text);
            GUI.Box(GUILayoutUtility.ContentRect(content, style, options), content, style);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIContent content = new GUIContent(text);
            return UnityEngine.IMGUI.GUIDriver.Control("Button", GUILayoutUtility.ContentRect(content, style, options), content, style, null, true, null);
        }

        public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIContent content = new GUIContent(text);
            return UnityEngine.IMGUI.GUIDriver.Control("RepeatButton", GUILayoutUtility.ContentRect(content, style, options), content, style, null, true, null);
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Toggle(GUILayoutUtility.ContentRect(new GUIContent(text), style, options), value, text, style);
        }

        public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
        {
            GUIStyle style = GUI.skin.textField;
            return UnityEngine.IMGUI.GUIDriver.TextField(GUILayoutUtility.ContentRect(new GUIContent(text), style, options), text, maxLength, style);
        }

        public static void Space(float pixels)
        {
            GUILayoutUtility.Space(pixels);
        }

        public static void FlexibleSpace()
        {
            GUILayoutUtility.FlexibleSpace();
        }

        public static void BeginArea(Rect screenRect)
        {
            GUILayoutUtility.BeginArea(screenRect, new GUIContent(), GUIStyle.none);
        }

        public static void BeginArea(Rect screenRect, string text, GUIStyle style)
        {
            GUILayoutUtility.BeginArea(screenRect, new GUIContent(text), style);
        }

        public static void EndArea()
        {
            GUILayoutUtility.EndArea();
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            BeginHorizontal(string.Empty, GUIStyle.none, options);
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            BeginHorizontal(string.Empty, style, options);
        }

        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUILayoutUtility.BeginGroup(false, new GUIContent(text), style, options, false, Vector2.zero);
        }

        public static void EndHorizontal()
        {
            GUILayoutUtility.EndGroup(false);
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            BeginVertical(string.Empty, GUIStyle.none, options);
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            BeginVertical(string.Empty, style, options);
        }

        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUILayoutUtility.BeginGroup(true, new GUIContent(text), style, options, false, Vector2.zero);
        }

        public static void EndVertical()
        {
            GUILayoutUtility.EndGroup(false);
        }

        // The view is as large as its content (it never needs to scroll), clipped by what holds it.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GUILayoutUtility.BeginGroup(true, new GUIContent(), GUIStyle.none, options, true, scrollPosition);
            // Unity returns the position as dragging or the scroll wheel changed it; this stub
            // returns it unchanged.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GUILayoutUtility.EndGroup(true);
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height);
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            return new GUILayoutOption(GUILayoutOption.Type.stretchWidth, expand ? 1 : 0);
        }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption(GUILayoutOption.Type.stretchHeight, expand ? 1 : 0);
        }
    }
}
