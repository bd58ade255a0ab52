// Stand-in for Unity's UnityEngine.Resources, AsyncOperation, ResourceRequest, TextAsset and lightmap settings: text files beside the build, host-registered assets, blank placeholders for the rest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // For the host: what a Unity build would hold at this path. A GameObject becomes a prefab:
        // it leaves the scene, gets no messages, and Instantiate copies it.
        public static void Register(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                Unregister(go);
                go.isAsset = true;
                go.activeFlag = true;
            }
            registered[path] = asset;
        }

        static void Unregister(GameObject go)
        {
            go.registered = false;
            Player.objects.Remove(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour)
                {
                    Player.behaviours.Remove((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Unregister(child.gameObject);
            }
        }

        internal static void Clear()
        {
            registered.Clear();
            loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (registered.TryGetValue(path, out asset))
            {
                if (type == null || type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject && typeof(Component).IsAssignableFrom(type) && ((GameObject)asset).GetComponent(type) != null)
                {
                    return ((GameObject)asset).GetComponent(type);
                }
            }
            string key = path + "|" + (type == null ? string.Empty : type.FullName);
            if (loaded.TryGetValue(key, out asset))
            {
                return asset;
            }
            if (type == null || type == typeof(TextAsset) || type == typeof(Object))
            {
                asset = LoadText(path);
            }
            // Unity's Resources.Load returns null when no asset exists at the path or of the type
            // asked; this stub never does, and caches a placeholder instead.
            if (asset == null)
            {
                asset = Placeholder(type, path);
            }
            loaded[key] = asset;
            return asset;
        }

        static TextAsset LoadText(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file))
                {
                    TextAsset t = new TextAsset(File.ReadAllBytes(f));
                    t.name = Path.GetFileName(file);
                    return t;
                }
            }
            return null;
        }

        // Missing art: a blank asset of the type asked, or a GameObject with a Renderer when none was asked.
        static Object Placeholder(Type type, string path)
        {
            string name = Path.GetFileName(path);
            if (type == null || type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name, false);
                go.isAsset = true;
                go.AddComponent<Renderer>();
                if (type != null && typeof(Component).IsAssignableFrom(type))
                {
                    Component c = go.GetComponent(type);
                    return c != null ? c : go.AddComponent(type);
                }
                return go;
            }
            Object asset;
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                asset = new Texture2D(64, 64);
            }
            else if (type == typeof(TextAsset))
            {
                asset = new TextAsset(new byte[0]);
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            asset.name = name;
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The load is done before the request is returned, unlike Unity, where the asset
            // arrives on a later frame.
            ResourceRequest r = new ResourceRequest();
            r.asset = Load(path, typeof(T));
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here; Unity frees assets that nothing references.
            return new AsyncOperation();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true, as every operation here finishes within the call; Unity's isDone stays
        /// false until the work completes.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset;
    }

    public class TextAsset : Object
    {
        byte[] data;

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
        public static LightmapsMode lightmapsMode;
        public static LightProbes lightProbes;
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar;
    }

    public enum LightmapsMode
    {
        NonDirectional = 0
    }

    public sealed class LightProbes : Object
    {
    }
}
