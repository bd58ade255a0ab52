// Stand-in for Unity's UnityEngine.GameObject: components, activation, Find, AddComponent (also by class name), SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds a GameObject's components in attach order, with its Transform first, and registers the
    /// object with Player on construction unless told not to. The object counts as active only if
    /// its own flag is set, it is not an asset or destroyed, and all its parents are active.
    /// SetActive runs Activate or Deactivate only when that combined state changes, and these wake
    /// or disable MonoBehaviours down through the children.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool registered;
        internal bool keepOnLoad;
        internal bool isAsset;
        Transform tr;

        public string tag = "Untagged";
        public int layer;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
            : this(name, true)
        {
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            tr = new Transform();
            Attach(tr);
            if (register)
            {
                Player.Register(this);
            }
        }

        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeFlag || isAsset || destroyed)
                {
                    return false;
                }
                return tr.parentTransform == null || tr.parentTransform.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was != activeInHierarchy)
            {
                if (value)
                {
                    Activate();
                }
                else
                {
                    Deactivate();
                }
            }
        }

        // Awake (once) and OnEnable on this object and its active children.
        internal void Activate()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && activeInHierarchy)
                {
                    mb.Wake();
                }
            }
            foreach (Transform child in tr.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    child.gameObject.Activate();
                }
            }
        }

        internal void Deactivate()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken)
                {
                    mb.Call("OnDisable");
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in tr.children.ToArray())
            {
                if (child.gameObject.activeFlag)
                {
                    child.gameObject.Deactivate();
                }
            }
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && registered)
            {
                Player.behaviours.Add(mb);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy)
            {
                mb.Wake();
            }
            return c;
        }

        public Component AddComponent(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == className && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        return AddComponent(t);
                    }
                }
            }
            Debug.LogError(string.Format("AddComponent: class '{0}' not found", className));
            return null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false, false);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                {
                    found.Add((T)(object)c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in tr.children)
            {
                child.gameObject.Collect(found, includeInactive, firstOnly);
                if (firstOnly && found.Count > 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The options argument is ignored, so nothing is reported when no method answers; in
        /// Unity, SendMessageOptions.RequireReceiver logs an error in that case.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed)
                    {
                        mb.CallWith(methodName, value);
                    }
                }
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            int first = rooted ? 1 : 0;
            string rest = string.Join("/", parts, first + 1, parts.Length - first - 1);
            foreach (GameObject go in Player.objects.ToArray())
            {
                if (go.name != parts[first] || !go.activeInHierarchy || (rooted && go.transform.parent != null))
                {
                    continue;
                }
                if (rest.Length == 0)
                {
                    return go;
                }
                Transform t = go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Every type but Sphere gets a BoxCollider and only a Renderer is added, whereas Unity
        /// gives a capsule or cylinder a CapsuleCollider and a plane or quad a MeshCollider, and
        /// also adds a MeshFilter.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<Renderer>();
            if (type == PrimitiveType.Sphere)
            {
                go.AddComponent<SphereCollider>();
            }
            else
            {
                go.AddComponent<BoxCollider>();
            }
            return go;
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
    }
}
