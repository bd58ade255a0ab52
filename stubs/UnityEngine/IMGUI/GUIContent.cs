// Stand-in for Unity's UnityEngine.GUIContent: the text of a control.
namespace UnityEngine
{
    public class GUIContent
    {
        string m_Text = string.Empty;

        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text
        {
            get { return m_Text; }
            set { m_Text = value == null ? string.Empty : value; }
        }
    }
}
