// Stand-in for Unity's UnityEngine.GUILayoutUtility, and the layout behind GUILayout: groups stack their entries top to bottom or left to right, each sized by its options or content. Extra room is shared by stretching entries and flexible spaces, as the same group measured in the pass before.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUILayoutUtility
    {
        // What a group held in the previous pass: the natural size of its content along and across its direction, and how many entries stretch along it.
        internal sealed class Record
        {
            public float main;
            public float cross;
            public int flexible;
        }

        sealed class Sizing
        {
            public float width;
            public float height;
            public bool fixedWidth;
            public bool fixedHeight;
            public bool stretchWidth;
            public bool stretchHeight;
            public RectOffset margin;
        }

        sealed class Group
        {
            public bool vertical;
            public Rect inner;
            public float cursor;
            public float share;
            public float naturalMain;
            public float naturalCross;
            public int flexible;
            public int index;
            public RectOffset padding;
            public Sizing sizing;
            public bool area;
            public bool scroll;
        }

        static List<Group> s_Groups = new List<Group>();
        static List<Record> s_Records = new List<Record>();
        static int s_NextIndex;
        static Rect s_LastRect;

        // Called before every OnGUI call with that call's records.
        internal static void Begin(List<Record> records)
        {
            s_Records = records;
            s_NextIndex = 0;
            s_LastRect = new Rect(0, 0, 1, 1);
            s_Groups.Clear();
            OpenGroup(true, new Rect(0, 0, Screen.width, Screen.height), new RectOffset(), null).area = true;
        }

        static Group Current
        {
            get
            {
                if (s_Groups.Count == 0)
                {
                    Begin(s_Records);
                }
                return s_Groups[s_Groups.Count - 1];
            }
        }

        static Group OpenGroup(bool vertical, Rect rect, RectOffset padding, Sizing sizing)
        {
            Group g = new Group();
            g.vertical = vertical;
            g.padding = padding;
            g.sizing = sizing;
            g.index = s_NextIndex++;
            g.inner = new Rect(rect.x + padding.left, rect.y + padding.top, rect.width - padding.horizontal, rect.height - padding.vertical);
            g.cursor = vertical ? g.inner.y : g.inner.x;
            Record rec = g.index < s_Records.Count ? s_Records[g.index] : null;
            if (rec != null && rec.flexible > 0)
            {
                // Unity measures the whole layout in the Layout event and hands the finished rects
                // to later events. Here each pass places entries as they come, and stretching uses
                // the room the group's content took in the previous pass. For example, a group 300
                // high whose content took 180, with two stretching entries, gives each entry 60
                // extra.
                g.share = Mathf.Max(0, ((vertical ? g.inner.height : g.inner.width) - rec.main) / rec.flexible);
            }
            s_Groups.Add(g);
            return g;
        }

        // Closes the innermost group and places it in its parent at the size its content took.
        static Group CloseGroup()
        {
            if (s_Groups.Count < 2)
            {
                return null;
            }
            Group g = s_Groups[s_Groups.Count - 1];
            s_Groups.RemoveAt(s_Groups.Count - 1);
            Store(g);
            Sizing s = g.sizing;
            if (s != null)
            {
                if (!s.fixedWidth)
                {
                    s.width = (g.vertical ? g.naturalCross : g.naturalMain) + g.padding.horizontal;
                }
                if (!s.fixedHeight)
                {
                    s.height = (g.vertical ? g.naturalMain : g.naturalCross) + g.padding.vertical;
                }
                Place(s);
            }
            return g;
        }

        static void Store(Group g)
        {
            while (s_Records.Count <= g.index)
            {
                s_Records.Add(null);
            }
            Record rec = new Record();
            rec.main = g.naturalMain;
            rec.cross = g.naturalCross;
            rec.flexible = g.flexible;
            s_Records[g.index] = rec;
        }

        // Called after every OnGUI call: keeps what the groups left open and the top level held.
        internal static void End()
        {
            while (s_Groups.Count > 1)
            {
                CloseGroup();
            }
            if (s_Groups.Count == 1)
            {
                Store(s_Groups[0]);
            }
        }

        static Sizing MakeSizing(float width, float height, bool fixedSize, GUIStyle style, GUILayoutOption[] options)
        {
            Sizing s = new Sizing();
            s.width = width;
            s.height = height;
            s.fixedWidth = fixedSize;
            s.fixedHeight = fixedSize;
            s.stretchWidth = !fixedSize && style.stretchWidth;
            s.margin = style.margin;
            if (options == null)
            {
                return s;
            }
            foreach (GUILayoutOption o in options)
            {
                if (o.type == GUILayoutOption.Type.fixedWidth)
                {
                    s.width = o.value;
                    s.fixedWidth = true;
                    s.stretchWidth = false;
                }
                else if (o.type == GUILayoutOption.Type.fixedHeight)
                {
                    s.height = o.value;
                    s.fixedHeight = true;
                    s.stretchHeight = false;
                }
                else if (o.type == GUILayoutOption.Type.stretchWidth)
                {
                    s.stretchWidth = o.value != 0;
                    s.fixedWidth = s.fixedWidth && !s.stretchWidth;
                }
                else
                {
                    s.stretchHeight = o.value != 0;
                    s.fixedHeight = s.fixedHeight && !s.stretchHeight;
                }
            }
            return s;
        }

        static Rect Reserve(Sizing s)
        {
            Group g = Current;
            RectOffset m = s.margin;
            if (g.vertical)
            {
                float w = s.stretchWidth ? g.inner.width - m.horizontal : s.width;
                float h = s.stretchHeight ? s.height + g.share : s.height;
                return new Rect(g.inner.x + m.left, g.cursor + m.top, w, h);
            }
            float width = s.stretchWidth ? s.width + g.share : s.width;
            float height = s.stretchHeight ? g.inner.height - m.vertical : s.height;
            return new Rect(g.cursor + m.left, g.inner.y + m.top, width, height);
        }

        static Rect Place(Sizing s)
        {
            Rect r = Reserve(s);
            Group g = Current;
            RectOffset m = s.margin;
            if (g.vertical)
            {
                g.cursor = r.yMax + m.bottom;
                g.naturalMain += s.height + m.vertical;
                g.naturalCross = Mathf.Max(g.naturalCross, s.width + m.horizontal);
            }
            else
            {
                g.cursor = r.xMax + m.right;
                g.naturalMain += s.width + m.horizontal;
                g.naturalCross = Mathf.Max(g.naturalCross, s.height + m.vertical);
            }
            if (g.vertical ? s.stretchHeight : s.stretchWidth)
            {
                g.flexible++;
            }
            s_LastRect = r;
            return r;
        }

        // The width left for an entry with these margins: the group's width in a vertical group, what is right of the cursor in a horizontal one.
        static float Room(RectOffset margin)
        {
            Group g = Current;
            return Mathf.Max(0, (g.vertical ? g.inner.width : g.inner.xMax - g.cursor) - margin.horizontal);
        }

        internal static Rect ContentRect(GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            Vector2 size = style.CalcSize(content);
            Sizing s = MakeSizing(size.x, size.y, false, style, options);
            if (style.wordWrap && !s.fixedHeight)
            {
                float room = Room(s.margin);
                if (!s.fixedWidth && room > 0 && s.width > room)
                {
                    s.width = room;
                }
                s.height = style.CalcHeight(content, s.stretchWidth && Current.vertical && room > 0 ? room : s.width);
            }
            return Place(s);
        }

        internal static void Space(float pixels)
        {
            bool vertical = Current.vertical;
            Sizing s = MakeSizing(vertical ? 0 : pixels, vertical ? pixels : 0, true, GUIStyle.none, null);
            Place(s);
        }

        internal static void FlexibleSpace()
        {
            Sizing s = MakeSizing(0, 0, false, GUIStyle.none, null);
            s.stretchWidth = !Current.vertical;
            s.stretchHeight = Current.vertical;
            Place(s);
        }

        internal static void BeginGroup(bool vertical, GUIContent content, GUIStyle style, GUILayoutOption[] options, bool scroll, Vector2 scrollPosition)
        {
            int index = s_NextIndex;
            Record rec = index < s_Records.Count ? s_Records[index] : null;
            float w = style.padding.horizontal;
            float h = style.padding.vertical;
            if (rec != null)
            {
                w += vertical ? rec.cross : rec.main;
                h += vertical ? rec.main : rec.cross;
            }
            Sizing s = MakeSizing(w, h, false, style, options);
            Rect r = Reserve(s);
            if (content.text.Length > 0 || style.name.Length > 0)
            {
                UnityEngine.IMGUI.GUIDriver.Control("Group", r, content, style, null, false, null);
            }
            if (scroll)
            {
                UnityEngine.IMGUI.GUIDriver.PushClip(r, scrollPosition);
                r = new Rect(0, 0, r.width, r.height);
            }
            OpenGroup(vertical, r, style.padding, s).scroll = scroll;
        }

        internal static void EndGroup(bool scroll)
        {
            Group g = Current;
            if (g.area || g.scroll != scroll)
            {
                return;
            }
            if (scroll)
            {
                UnityEngine.IMGUI.GUIDriver.PopClip();
            }
            CloseGroup();
        }

        internal static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style)
        {
            if (content.text.Length > 0 || style.name.Length > 0)
            {
                UnityEngine.IMGUI.GUIDriver.Control("Area", screenRect, content, style, null, false, null);
            }
            UnityEngine.IMGUI.GUIDriver.PushClip(screenRect, Vector2.zero);
            OpenGroup(true, new Rect(0, 0, screenRect.width, screenRect.height), style.padding, null).area = true;
        }

        internal static void EndArea()
        {
            // Groups left open inside the area close with it.
            while (s_Groups.Count > 1)
            {
                Group g = CloseGroup();
                if (g.scroll || g.area)
                {
                    UnityEngine.IMGUI.GUIDriver.PopClip();
                }
                if (g.area)
                {
                    return;
                }
            }
        }

        public static Rect GetRect(float width, float height)
        {
            return GetRect(width, height, GUIStyle.none, null);
        }

        public static Rect GetRect(float width, float height, GUIStyle style)
        {
            return GetRect(width, height, style, null);
        }

        public static Rect GetRect(float width, float height, params GUILayoutOption[] options)
        {
            return GetRect(width, height, GUIStyle.none, options);
        }

        public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options)
        {
            return Place(MakeSizing(width, height, true, style, options));
        }

        public static Rect GetRect(GUIContent content, GUIStyle style)
        {
            return ContentRect(content, style, null);
        }

        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return ContentRect(content, style, options);
        }

        public static Rect GetAspectRect(float aspect, params GUILayoutOption[] options)
        {
            return GetAspectRect(aspect, GUIStyle.none, options);
        }

        // As wide as asked, or as the room there is, and as high as the aspect gives unless a height is asked.
        public static Rect GetAspectRect(float aspect, GUIStyle style, params GUILayoutOption[] options)
        {
            Sizing s = MakeSizing(0, 0, false, style, options);
            if (!s.fixedWidth)
            {
                s.width = Room(s.margin);
            }
            if (!s.fixedHeight)
            {
                s.height = aspect != 0 ? s.width / aspect : 0;
            }
            s.fixedWidth = s.fixedHeight = true;
            s.stretchWidth = s.stretchHeight = false;
            return Place(s);
        }

        public static Rect GetLastRect()
        {
            // Unity answers (0,0,1,1) during the Layout event. This stub returns the rect placed
            // in any pass, giving (0,0,1,1) only before the current OnGUI call has placed
            // anything.
            return s_LastRect;
        }
    }
}
