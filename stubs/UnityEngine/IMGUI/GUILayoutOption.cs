// Stand-in for Unity's UnityEngine.GUILayoutOption: a fixed size or a stretch flag GUILayout.Width and the like hand to the layout.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type
        {
            fixedWidth,
            fixedHeight,
            stretchWidth,
            stretchHeight
        }

        internal readonly Type type;
        internal readonly float value;

        internal GUILayoutOption(Type type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }
}
