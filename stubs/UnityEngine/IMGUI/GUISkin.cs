// Stand-in for Unity's UnityEngine.GUISkin: the default skin's built-in styles; a custom style asked for by a name it lacks is made on demand, as the game's own skin art is not here.
using System;

namespace UnityEngine
{
    public sealed class GUISkin : Object
    {
        GUIStyle m_Label = Make("label", 2, 2, 1, 2, TextAnchor.UpperLeft, true);
        GUIStyle m_Button = Make("button", 6, 6, 3, 3, TextAnchor.MiddleCenter, false);
        GUIStyle m_Box = Make("box", 4, 4, 4, 4, TextAnchor.UpperCenter, true);
        GUIStyle m_TextField = Make("textfield", 3, 3, 3, 3, TextAnchor.UpperLeft, false);
        GUIStyle m_TextArea = Make("textarea", 3, 3, 3, 3, TextAnchor.UpperLeft, true);
        GUIStyle m_Window = Make("window", 8, 8, 18, 8, TextAnchor.UpperCenter, true);
        GUIStyle[] m_CustomStyles = new GUIStyle[0];

        public GUIStyle label
        {
            get { return m_Label; }
        }

        public GUIStyle button
        {
            get { return m_Button; }
        }

        public GUIStyle box
        {
            get { return m_Box; }
        }

        public GUIStyle textField
        {
            get { return m_TextField; }
        }

        public GUIStyle textArea
        {
            get { return m_TextArea; }
        }

        public GUIStyle window
        {
            get { return m_Window; }
        }

        public GUIStyle[] customStyles
        {
            get { return m_CustomStyles; }
            set { m_CustomStyles = value == null ? new GUIStyle[0] : value; }
        }

        public GUIStyle GetStyle(string styleName)
        {
            // Unity's default skin also holds styles such as toggle, slider and scrollbar. Here a
            // request for one of those falls through to a made style.
            foreach (GUIStyle s in new GUIStyle[] { m_Label, m_Button, m_Box, m_TextField, m_TextArea, m_Window })
            {
                if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
                {
                    return s;
                }
            }
            foreach (GUIStyle s in m_CustomStyles)
            {
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
                {
                    return s;
                }
            }
            // A name-driven guess at the skin's custom styles: "center..." centres, "right" aligns right.
            string lower = styleName == null ? string.Empty : styleName.ToLowerInvariant();
            TextAnchor anchor = lower.StartsWith("center") ? TextAnchor.MiddleCenter : (lower == "right" ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft);
            // Unity logs a warning for a style name the skin lacks and returns GUIStyle.error.
            // This stub instead makes the style and appends it to customStyles, so later lookups
            // of that name return the same object.
            GUIStyle made = Make(styleName, 2, 2, 1, 2, anchor, true);
            made.fontSize = m_Label.fontSize;
            GUIStyle[] styles = new GUIStyle[m_CustomStyles.Length + 1];
            m_CustomStyles.CopyTo(styles, 0);
            styles[m_CustomStyles.Length] = made;
            m_CustomStyles = styles;
            return made;
        }

        static GUIStyle Make(string name, int left, int right, int top, int bottom, TextAnchor alignment, bool wordWrap)
        {
            GUIStyle s = new GUIStyle();
            s.name = name;
            s.padding = new RectOffset(left, right, top, bottom);
            s.margin = name == "window" ? new RectOffset() : new RectOffset(4, 4, 4, 4);
            s.alignment = alignment;
            s.wordWrap = wordWrap;
            s.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1);
            return s;
        }
    }
}
