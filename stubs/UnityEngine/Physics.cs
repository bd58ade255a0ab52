// Stand-in for Unity's UnityEngine.Physics, Ray and RaycastHit: rays and sphere casts against enabled colliders as world axis-aligned boxes, with layer masks.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 originValue;
        Vector3 directionValue;

        public Ray(Vector3 origin, Vector3 direction)
        {
            originValue = origin;
            directionValue = direction.normalized;
        }

        public Vector3 origin { get { return originValue; } }
        public Vector3 direction { get { return directionValue; } }
    }

    /// <summary>
    /// Only collider and point are filled; Unity's RaycastHit also carries distance, normal and
    /// more.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Cast(origin, direction, 0f, out hit, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, direction, radius, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // The nearest box the ray enters within maxDistance; a sphere cast grows the boxes by its radius.
        // A ray starting inside a box does not hit it.
        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            float best = maxDistance;
            foreach (GameObject go in Player.objects)
            {
                if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    Collider col = c as Collider;
                    if (col == null || !col.enabled || col.destroyed)
                    {
                        continue;
                    }
                    Bounds b = col.bounds;
                    // A grown box has sharp edges and corners where Unity's swept sphere has
                    // rounded ones, so near them this can report a hit that Unity would miss.
                    b.extents += Vector3.one * radius;
                    float dist;
                    Vector3 normal;
                    if (Enter(b, origin, dir, out dist, out normal) && dist <= best)
                    {
                        best = dist;
                        hitInfo.collider = col;
                        hitInfo.point = origin + dir * dist - normal * radius;
                    }
                }
            }
            return hitInfo.collider != null;
        }

        static bool Enter(Bounds b, Vector3 o, Vector3 d, out float dist, out Vector3 normal)
        {
            dist = 0f;
            normal = Vector3.zero;
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            Vector3 min = b.min;
            Vector3 max = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : (axis == 1 ? o.y : o.z);
                float da = axis == 0 ? d.x : (axis == 1 ? d.y : d.z);
                float lo = axis == 0 ? min.x : (axis == 1 ? min.y : min.z);
                float hi = axis == 0 ? max.x : (axis == 1 ? max.y : max.z);
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oa) / da;
                float t2 = (hi - oa) / da;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
                }
                tFar = Math.Min(tFar, t2);
            }
            if (tNear > tFar || tNear < 0f)
            {
                return false;
            }
            dist = tNear;
            return true;
        }
    }
}
