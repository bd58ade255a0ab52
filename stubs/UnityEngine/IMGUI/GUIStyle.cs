// Stand-in for Unity's UnityEngine.GUIStyle and GUIStyleState: how a control looks, and the text metrics the layout sizes it by.
using System;

namespace UnityEngine
{
    public class GUIStyleState
    {
        Texture2D m_Background;
        Color m_TextColor = Color.black;

        public Texture2D background
        {
            get { return m_Background; }
            set { m_Background = value; }
        }

        public Color textColor
        {
            get { return m_TextColor; }
            set { m_TextColor = value; }
        }

        internal GUIStyleState Copy()
        {
            GUIStyleState s = new GUIStyleState();
            s.m_Background = m_Background;
            s.m_TextColor = m_TextColor;
            return s;
        }
    }

    public class GUIStyle
    {
        // Without a font, text is measured at this size: about 10 px a character and 23 px a line.
        const int DefaultFontSize = 18;
        static GUIStyle s_None;

        string m_Name = string.Empty;
        GUIStyleState m_Normal = new GUIStyleState();
        GUIStyleState m_Active = new GUIStyleState();
        RectOffset m_Padding = new RectOffset();
        RectOffset m_Margin = new RectOffset();
        int m_FontSize;
        TextAnchor m_Alignment;
        bool m_WordWrap;
        TextClipping m_Clipping;
        bool m_StretchWidth = true;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            m_Name = other.m_Name;
            m_Normal = other.m_Normal.Copy();
            m_Active = other.m_Active.Copy();
            m_Padding = new RectOffset(other.m_Padding.left, other.m_Padding.right, other.m_Padding.top, other.m_Padding.bottom);
            m_Margin = new RectOffset(other.m_Margin.left, other.m_Margin.right, other.m_Margin.top, other.m_Margin.bottom);
            m_FontSize = other.m_FontSize;
            m_Alignment = other.m_Alignment;
            m_WordWrap = other.m_WordWrap;
            m_Clipping = other.m_Clipping;
            m_StretchWidth = other.m_StretchWidth;
        }

        public static GUIStyle none
        {
            get
            {
                if (s_None == null)
                {
                    s_None = new GUIStyle();
                }
                return s_None;
            }
        }

        public static implicit operator GUIStyle(string str)
        {
            return GUI.skin.GetStyle(str);
        }

        public string name
        {
            get { return m_Name; }
            set { m_Name = value == null ? string.Empty : value; }
        }

        public GUIStyleState normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        public GUIStyleState active
        {
            get { return m_Active; }
            set { m_Active = value; }
        }

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        public RectOffset margin
        {
            get { return m_Margin; }
            set { m_Margin = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public bool wordWrap
        {
            get { return m_WordWrap; }
            set { m_WordWrap = value; }
        }

        public TextClipping clipping
        {
            get { return m_Clipping; }
            set { m_Clipping = value; }
        }

        public bool stretchWidth
        {
            get { return m_StretchWidth; }
            set { m_StretchWidth = value; }
        }

        float CharWidth
        {
            get { return (m_FontSize > 0 ? m_FontSize : DefaultFontSize) * 0.55f; }
        }

        float LineHeight
        {
            get { return Mathf.Round((m_FontSize > 0 ? m_FontSize : DefaultFontSize) * 1.3f); }
        }

        /// <summary>
        /// Unlike Unity, which measures the font's glyphs and includes the content's image, this
        /// takes the longest line's character count times a fixed width. For example, "Play" at the
        /// default size is 4 × 9.9 = 39.6 px, plus horizontal padding.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = content.text.Split('\n');
            float w = 0;
            foreach (string line in lines)
            {
                w = Mathf.Max(w, line.Length * CharWidth);
            }
            float h = lines.Length * LineHeight;
            return new Vector2(w + m_Padding.horizontal, h + m_Padding.vertical);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (!m_WordWrap)
            {
                return CalcSize(content).y;
            }
            // Unlike Unity, which wraps at word breaks, this counts wrapped lines by characters.
            // For example, a 30-character line at the default size (297 px) in a 100 px area with
            // no padding counts as ceil(2.97) = 3 lines.
            float lineWidth = Mathf.Max(CharWidth, width - m_Padding.horizontal);
            int count = 0;
            foreach (string line in content.text.Split('\n'))
            {
                count += Math.Max(1, Mathf.CeilToInt(line.Length * CharWidth / lineWidth));
            }
            return count * LineHeight + m_Padding.vertical;
        }
    }
}
