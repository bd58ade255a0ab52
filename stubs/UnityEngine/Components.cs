// Stand-in for Unity's built-in components (Camera, Light, Renderer, Material, Collider, BoxCollider, SphereCollider, Bounds, Rigidbody, ParticleSystem): state only, no rendering or simulation.
using System;

namespace UnityEngine
{
    // A perspective camera with a 60 degree vertical field of view over the whole screen.
    public class Camera : Behaviour
    {
        /// <summary>
        /// These built-in components hold state only: nothing is drawn or simulated. The camera's
        /// field of view and near clip plane are fixed constants here, whereas Unity exposes them
        /// as settable properties. Camera.main takes the first active object in Player.objects that
        /// is tagged MainCamera and has a Camera. Screen and world points convert through the
        /// camera transform, with the whole screen as the viewport. Collider.bounds is the world
        /// box around the eight transformed corners of LocalShape.
        /// </summary>
        const float FieldOfView = 60f;
        const float NearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Player.objects)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null)
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        float TanHalf { get { return (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2f); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        // Camera space (x right, y up, z forward) at depth z for a screen point.
        Vector3 ViewPoint(Vector3 screen, float z)
        {
            float nx = screen.x / Screen.width * 2f - 1f;
            float ny = screen.y / Screen.height * 2f - 1f;
            return new Vector3(nx * TanHalf * Aspect * z, ny * TanHalf * z, z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
            float nx = v.x / (z * TanHalf * Aspect);
            float ny = v.y / (z * TanHalf);
            return new Vector3((nx + 1f) / 2f * Screen.width, (ny + 1f) / 2f * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * ViewPoint(position, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        Material[] materials = new Material[] { new Material() };
        bool ownMaterial;

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = new Material[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materials.Clone(); }
            set { materials = (Material[])value.Clone(); }
        }

        // As in Unity, the first use gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    materials[0] = new Material(sharedMaterial);
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    // A collider is an axis-aligned box around its local shape in world space (see Physics).
    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Bounds LocalShape { get { return new Bounds(Vector3.zero, Vector3.one); } }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalShape;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + new Vector3(
                        (i & 1) == 0 ? -local.extents.x : local.extents.x,
                        (i & 2) == 0 ? -local.extents.y : local.extents.y,
                        (i & 4) == 0 ? -local.extents.z : local.extents.z);
                    Vector3 p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Bounds LocalShape { get { return new Bounds(Vector3.zero, size); } }
    }

    // A unit sphere: the box around it is the collider's default shape.
    public class SphereCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }
}
