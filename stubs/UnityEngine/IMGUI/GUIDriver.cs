// Stand-in for the part of Unity's player that runs OnGUI: the Layout pass, the tap, the Repaint pass; it records what each frame drew for the host to read and click.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine.IMGUI
{
    public static class GUIDriver
    {
        sealed class Drawn
        {
            public string kind;
            public string text;
            public string style;
            public string texture;
            public string state;
            public Rect rect;
            public bool enabled;
            public int field = -1;
        }

        // A group's coordinates: where its (0,0) lies before the matrix, and the part of it that shows.
        struct Clip
        {
            public Vector2 offset;
            public Rect visible;
        }

        static List<Drawn> s_Drawing = new List<Drawn>();
        static List<Drawn> s_LastFrame = new List<Drawn>();
        static List<List<GUILayoutUtility.Record>> s_Records = new List<List<GUILayoutUtility.Record>>();
        static List<Clip> s_Clips = new List<Clip>();
        static bool s_TapPending;
        static Vector2 s_Tap;
        // The frame's touch in GUI space; the first clickable control under it when it begins takes it.
        static bool s_Held;
        static bool s_PressBegan;
        static Vector2 s_Touch;
        static bool s_HotRepeat;
        static Rect s_Hot;
        static string s_PendingText;
        static int s_PendingField = -1;
        static int s_FieldCount;

        public static void RunFrame(IList<Action> onGUIs, bool hasTap, Vector2 tapGuiPoint)
        {
            s_Drawing = new List<Drawn>();
            Touch[] touches = Input.touches;
            s_Held = touches.Length > 0 && touches[0].phase != TouchPhase.Ended;
            s_PressBegan = touches.Length > 0 && touches[0].phase == TouchPhase.Began;
            s_HotRepeat = s_HotRepeat && !s_PressBegan;
            if (touches.Length > 0)
            {
                s_Touch = new Vector2(touches[0].position.x, Screen.height - touches[0].position.y);
            }
            Pass(onGUIs, EventType.Layout);
            if (hasTap)
            {
                s_Tap = tapGuiPoint;
                s_TapPending = true;
                // Unity sends a MouseDown before the MouseUp, and a button reports a click only on
                // the MouseUp whose MouseDown it took. Here a tap is a lone MouseUp pass, and the
                // first clickable control called under the tap point takes it.
                Pass(onGUIs, EventType.MouseUp);
                s_TapPending = false;
                // As Unity does before every event: the tap may have changed what is drawn.
                Pass(onGUIs, EventType.Layout);
            }
            s_Drawing = new List<Drawn>();
            Pass(onGUIs, EventType.Repaint);
            s_LastFrame = s_Drawing;
            s_PendingText = null;
            s_PendingField = -1;
            Event.current.type = EventType.Layout;
        }

        static void Pass(IList<Action> onGUIs, EventType type)
        {
            Event.current.type = type;
            s_FieldCount = 0;
            for (int i = 0; i < onGUIs.Count; i++)
            {
                while (s_Records.Count <= i)
                {
                    s_Records.Add(new List<GUILayoutUtility.Record>());
                }
                GUI.ResetState();
                s_Clips.Clear();
                GUILayoutUtility.Begin(s_Records[i]);
                try
                {
                    onGUIs[i]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                }
                GUILayoutUtility.End();
            }
            GUI.ResetState();
            s_Clips.Clear();
        }

        static Clip Top
        {
            get
            {
                if (s_Clips.Count == 0)
                {
                    Clip c = new Clip();
                    c.visible = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);
                    s_Clips.Add(c);
                }
                return s_Clips[s_Clips.Count - 1];
            }
        }

        internal static void PushClip(Rect position, Vector2 scroll)
        {
            Clip top = Top;
            Rect r = new Rect(position.x + top.offset.x, position.y + top.offset.y, position.width, position.height);
            Clip c = new Clip();
            c.offset = new Vector2(r.x - scroll.x, r.y - scroll.y);
            c.visible = Intersect(Normalized(r), top.visible);
            s_Clips.Add(c);
        }

        internal static void PopClip()
        {
            if (s_Clips.Count > 1)
            {
                s_Clips.RemoveAt(s_Clips.Count - 1);
            }
        }

        internal static Vector2 Unclip(Vector2 point)
        {
            return new Vector2(point.x + Top.offset.x, point.y + Top.offset.y);
        }

        static Rect Normalized(Rect r)
        {
            return Span(Mathf.Min(r.x, r.xMax), Mathf.Min(r.y, r.yMax), Mathf.Max(r.x, r.xMax), Mathf.Max(r.y, r.yMax));
        }

        static Rect Span(float xMin, float yMin, float xMax, float yMax)
        {
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        static Rect Intersect(Rect a, Rect b)
        {
            float x = Mathf.Max(a.x, b.x);
            float y = Mathf.Max(a.y, b.y);
            return new Rect(x, y, Mathf.Max(0, Mathf.Min(a.xMax, b.xMax) - x), Mathf.Max(0, Mathf.Min(a.yMax, b.yMax) - y));
        }

        // The part of a rect in the current group that shows on screen, in GUI space after the matrix; false when nothing shows.
        static bool ToScreen(Rect position, out Rect result)
        {
            Clip c = Top;
            Rect r = Normalized(new Rect(position.x + c.offset.x, position.y + c.offset.y, position.width, position.height));
            r = Intersect(r, c.visible);
            Matrix4x4 m = GUI.matrix;
            Vector3 a = m.MultiplyPoint3x4(new Vector3(r.x, r.y, 0));
            Vector3 b = m.MultiplyPoint3x4(new Vector3(r.xMax, r.y, 0));
            Vector3 d = m.MultiplyPoint3x4(new Vector3(r.x, r.yMax, 0));
            Vector3 e = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
            Rect bounds = Span(Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(d.x, e.x)), Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(d.y, e.y)),
                Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(d.x, e.x)), Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(d.y, e.y)));
            result = Intersect(bounds, new Rect(0, 0, Screen.width, Screen.height));
            return result.width > 0 && result.height > 0 && r.width > 0 && r.height > 0;
        }

        // Every control goes through here: drawn on Repaint, and when clickable, hit by a pending tap inside it while GUI.enabled.
        internal static bool Control(string kind, Rect position, GUIContent content, GUIStyle style, Texture texture, bool clickable, string state)
        {
            Rect screen;
            if (!ToScreen(position, out screen))
            {
                return false;
            }
            if (Event.current.type == EventType.Repaint)
            {
                Drawn d = new Drawn();
                d.kind = kind;
                d.text = content.text;
                d.style = style.name;
                d.texture = texture != null ? texture.name : null;
                d.state = state;
                d.rect = screen;
                d.enabled = GUI.enabled;
                s_Drawing.Add(d);
                if (s_PressBegan && clickable && GUI.enabled && screen.Contains(s_Touch))
                {
                    s_PressBegan = false;
                    s_HotRepeat = kind == "RepeatButton";
                    s_Hot = screen;
                }
                // As in Unity, a repeat button answers true while it repaints held down by the touch that began on it.
                if (kind == "RepeatButton" && s_HotRepeat && s_Held && GUI.enabled && screen == s_Hot && screen.Contains(s_Touch))
                {
                    return true;
                }
            }
            if (clickable && s_TapPending && GUI.enabled && screen.Contains(s_Tap))
            {
                s_TapPending = false;
                return true;
            }
            return false;
        }

        internal static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            int field = s_FieldCount++;
            if (field == s_PendingField && s_PendingText != null)
            {
                text = s_PendingText.Length > maxLength ? s_PendingText.Substring(0, maxLength) : s_PendingText;
            }
            int count = s_Drawing.Count;
            Control("TextField", position, new GUIContent(text), style, null, false, null);
            if (s_Drawing.Count > count)
            {
                s_Drawing[count].field = field;
            }
            return text == null ? string.Empty : text;
        }

        public static bool FindControl(string text, int nth, out Rect guiRect)
        {
            string key = text == null ? string.Empty : text.Trim();
            // By text first; by style name only when no text matches, then by texture name.
            for (int by = 0; by < 3; by++)
            {
                int found = 0;
                foreach (Drawn d in s_LastFrame)
                {
                    string value = by == 0 ? d.text : (by == 1 ? d.style : d.texture);
                    if (value != null && string.Equals(value.Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        found++;
                        if (found == nth)
                        {
                            guiRect = d.rect;
                            return true;
                        }
                    }
                }
                if (found > 0)
                {
                    break;
                }
            }
            guiRect = new Rect();
            return false;
        }

        /// <summary>
        /// Unity sends typed keys to the text field that holds keyboard focus. Here the text goes
        /// to the last text field drawn in the last frame, and it is applied during the passes of
        /// the next RunFrame only.
        /// </summary>
        public static void TypeText(string text)
        {
            s_PendingText = text;
            s_PendingField = -1;
            foreach (Drawn d in s_LastFrame)
            {
                if (d.field >= 0)
                {
                    s_PendingField = d.field;
                }
            }
        }

        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Drawn d in s_LastFrame)
            {
                sb.AppendLine(string.Format("{0} \"{1}\"{2}{3} ({4},{5},{6},{7}){8}{9}", d.kind, d.text.Replace("\n", "\\n"),
                    d.style.Length > 0 ? " style=" + d.style : string.Empty, d.texture != null ? " texture=" + d.texture : string.Empty,
                    Mathf.RoundToInt(d.rect.x), Mathf.RoundToInt(d.rect.y), Mathf.RoundToInt(d.rect.width), Mathf.RoundToInt(d.rect.height),
                    d.state != null ? " " + d.state : string.Empty, d.enabled ? string.Empty : " disabled"));
            }
            return sb.ToString();
        }

        public static void Reset()
        {
            s_Drawing = new List<Drawn>();
            s_LastFrame = new List<Drawn>();
            s_Records.Clear();
            s_PendingText = null;
            s_PendingField = -1;
        }
    }
}
