// Stand-in for Unity's UnityEngine.Event: the event the current OnGUI pass handles (Layout, the tap, Repaint).
namespace UnityEngine
{
    public sealed class Event
    {
        static Event s_Current = new Event();
        EventType m_Type = EventType.Layout;

        public static Event current
        {
            get { return s_Current; }
        }

        public EventType type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
    }
}
