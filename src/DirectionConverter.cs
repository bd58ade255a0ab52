/*
 * Maps each of the four directions to a unit step on the XZ plane, with Forward as +Z and Right as
 * +X; any other value gives the zero vector.
 */
using UnityEngine;

public class DirectionConverter {
    public static Vector3 Convert(Direction dir) {
        if (dir == Direction.Forward) {
            return new Vector3(0, 0, 1);
        }
        if (dir == Direction.Right) {
            return new Vector3(1, 0, 0);
        }
        if (dir == Direction.Backward) {
            return new Vector3(0, 0, -1);
        }
        if (dir == Direction.Left) {
            return new Vector3(-1, 0, 0);
        }
        return Vector3.zero;
    }
}
