// Stand-in for Unity's UnityEngine.Object: names, Unity's null rule for destroyed objects, Destroy, Instantiate, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;

        string objectName = string.Empty;
        int instanceId = nextId++;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Player.ScheduleDestroy(obj, Time.time + t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Player.DestroyNow(obj, true);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null)
            {
                go = c.gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcComp != null)
            {
                srcGo = srcComp.gameObject;
            }
            if (srcGo == null)
            {
                // Objects outside a hierarchy are copied with MemberwiseClone, so reference-type
                // fields such as lists and arrays stay shared with the original. Unity instead
                // copies the serialized data, which gives the copy its own lists and arrays.
                Object plain = (Object)original.MemberwiseClone();
                plain.instanceId = nextId++;
                plain.name = original.name + "(Clone)";
                return plain;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CopyTree(srcGo, null, map, sources);
            root.name = srcGo.name + "(Clone)";
            root.transform.localPosition = srcGo.transform.position;
            root.transform.localRotation = srcGo.transform.rotation;
            foreach (Component src in sources)
            {
                CopyFields(src, (Component)map[src], map);
            }
            Player.Register(root);
            if (root.activeInHierarchy)
            {
                root.Activate();
            }
            return srcComp != null ? (Object)map[srcComp] : root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject go = new GameObject(src.name, false);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeFlag = src.activeFlag;
            map[src] = go;
            Transform st = src.transform;
            Transform t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in st.children)
            {
                CopyTree(child.gameObject, t, map, sources);
            }
            return go;
        }

        // Copies the fields a Unity prefab would carry: those of the component's own classes, with
        // references into the copied hierarchy pointed at the copies.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // This reads every instance field declared on the component's own classes, including
            // private and [NonSerialized] ones. Unity copies only public or [SerializeField]
            // fields that are not [NonSerialized]. Here, IsCopied filters only by the runtime type
            // of each value.
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    if (IsCopied(v))
                    {
                        f.SetValue(dst, Remap(v, map));
                    }
                }
            }
        }

        // Delegates, dictionaries and other types Unity does not serialize keep the copy's own value.
        static bool IsCopied(object v)
        {
            if (v == null || v is Object || v is string || v is Array || v.GetType().IsValueType)
            {
                return true;
            }
            Type t = v.GetType();
            return (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || IsOwnSerializable(t);
        }

        static bool IsOwnSerializable(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            object mapped;
            if (map.TryGetValue(v, out mapped))
            {
                return mapped;
            }
            if (v is Object)
            {
                return v;
            }
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(Remap(arr.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = v as IList;
            if (list != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // A nested serializable object is built without running its constructor, and all of
            // its fields are remapped. An object reached twice maps to a single copy. Unity's
            // serializer instead gives each field its own copy, so shared references are not kept.
            if (IsOwnSerializable(v.GetType()))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(v.GetType());
                map[v] = copy;
                for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, Remap(f.GetValue(v), map));
                    }
                }
                return copy;
            }
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Unlike Unity's RangeAttribute, which keeps min and max in public fields, this one
        /// discards both.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    public enum SendMessageOptions
    {
        DontRequireReceiver = 1
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Cube = 3
    }
}
