// Stand-in for Unity's UnityEngine.GUIUtility: scaling and rotating GUI.matrix around a point given in the current group's coordinates.
namespace UnityEngine
{
    public class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            AroundPivot(Quaternion.identity, new Vector3(scale.x, scale.y, 1), pivotPoint);
        }

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            AroundPivot(Quaternion.Euler(0, 0, angle), Vector3.one, pivotPoint);
        }

        static void AroundPivot(Quaternion rotation, Vector3 scale, Vector2 pivotPoint)
        {
            Vector3 point = UnityEngine.IMGUI.GUIDriver.Unclip(pivotPoint);
            Matrix4x4 around = Matrix4x4.TRS(point, rotation, scale) * Matrix4x4.TRS(-point, Quaternion.identity, Vector3.one);
            GUI.matrix = around * GUI.matrix;
        }
    }
}
