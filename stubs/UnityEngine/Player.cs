// Stand-in for Unity's player loop: scenes, frames (Start, FixedUpdate, Update, coroutines, OnGUI, destroys, level loads) and the host's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.IMGUI;

namespace UnityEngine
{
    public static class Player
    {
        sealed class PendingDestroy
        {
            public Object target;
            public float time;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<PendingDestroy> pending = new List<PendingDestroy>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string levelToLoad;
        static bool inFrame;
        internal static bool quitRequested;
        static List<Touch> nextTouches = new List<Touch>();
        static List<KeyCode> nextKeys = new List<KeyCode>();

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            pending.Clear();
            scenes.Clear();
            levelToLoad = null;
            inFrame = false;
            quitRequested = false;
            nextTouches.Clear();
            nextKeys.Clear();
            Resources.Clear();
            Time.Reset();
            Input.Begin(new List<Touch>(), new List<KeyCode>());
            GUIDriver.Reset();
            Application.Reset();
            Random.Reset();
        }

        public static void LoadScene(string name)
        {
            if (inFrame)
            {
                levelToLoad = name;
            }
            else
            {
                DoLoadScene(name);
            }
        }

        static void DoLoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError(string.Format("Level '{0}' couldn't be loaded because it has not been added to the build settings.", name));
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go, true);
                }
            }
            Purge();
            Application.loadedLevelName = name;
            Time.LevelLoaded();
            build();
            // As in Unity, what the scene's Awakes destroyed is gone before its first Start.
            ProcessDestroys();
        }

        internal static void Register(GameObject go)
        {
            if (go.registered)
            {
                return;
            }
            go.registered = true;
            objects.Add(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour)
                {
                    behaviours.Add((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Register(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            PendingDestroy p = new PendingDestroy();
            p.target = obj;
            p.time = time;
            pending.Add(p);
        }

        internal static void DestroyNow(Object obj, bool messages)
        {
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                DestroyTree(go, messages);
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
            }
            else if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (c != null)
            {
                DestroyComponent(c, messages);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
            if (!inFrame)
            {
                Purge();
            }
        }

        static void DestroyTree(GameObject go, bool messages)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c, messages);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject, messages);
            }
            go.destroyed = true;
        }

        static void DestroyComponent(Component c, bool messages)
        {
            if (c.destroyed)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (messages && mb.awoken)
                {
                    if (c.gameObject.activeInHierarchy)
                    {
                        mb.Call("OnDisable");
                    }
                    mb.Call("OnDestroy");
                }
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
        }

        static void Purge()
        {
            objects.RemoveAll(IsDestroyed);
            behaviours.RemoveAll(IsDestroyed);
        }

        static bool IsDestroyed(Object o)
        {
            return o.destroyed;
        }

        static bool IsLive(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.awoken && IsLive(mb))
                {
                    mb.started = true;
                    mb.Call("Start");
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && IsLive(mb))
                {
                    mb.Call(message);
                }
            }
        }

        static void RunCoroutines()
        {
            bool onlyNested = false;
            bool again = true;
            for (int pass = 0; again && pass < 10; pass++)
            {
                again = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.destroyed && mb.gameObject.activeInHierarchy && mb.coroutines.Count > 0 && mb.RunCoroutines(onlyNested))
                    {
                        again = true;
                    }
                }
                onlyNested = true;
            }
        }

        static void RunGUI(bool hasTap, Vector2 tapPoint)
        {
            List<Action> onGUIs = new List<Action>();
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (IsLive(mb) && mb.HasMessage("OnGUI"))
                {
                    MonoBehaviour b = mb;
                    onGUIs.Add(delegate
                    {
                        if (IsLive(b))
                        {
                            b.Call("OnGUI");
                        }
                    });
                }
            }
            GUIDriver.RunFrame(onGUIs, hasTap, tapPoint);
        }

        static void ProcessDestroys()
        {
            List<PendingDestroy> due = pending.FindAll(IsDue);
            pending.RemoveAll(IsDue);
            foreach (PendingDestroy p in due)
            {
                if (!p.target.destroyed)
                {
                    DestroyNow(p.target, true);
                }
            }
            Purge();
        }

        static bool IsDue(PendingDestroy p)
        {
            return p.time <= Time.time + 1e-4f;
        }

        public static void Frame()
        {
            Frame(false, Vector2.zero);
        }

        // Destroys are done after the updates and again after the GUI, as Unity does them before rendering.
        static void Frame(bool hasTap, Vector2 tapPoint)
        {
            inFrame = true;
            try
            {
                Time.Advance();
                Input.Begin(nextTouches, nextKeys);
                nextTouches = new List<Touch>();
                nextKeys = new List<KeyCode>();
                RunStarts();
                while (Time.TakeFixedStep())
                {
                    CallAll("FixedUpdate");
                }
                Time.EndFixedSteps();
                // Unlike Unity, no LateUpdate is sent here; Unity sends it after Update and the
                // resumed coroutines on every frame.
                CallAll("Update");
                RunCoroutines();
                ProcessDestroys();
                RunStarts();
                RunGUI(hasTap, tapPoint);
                ProcessDestroys();
            }
            finally
            {
                inFrame = false;
            }
            if (levelToLoad != null)
            {
                string name = levelToLoad;
                levelToLoad = null;
                DoLoadScene(name);
            }
        }

        static Touch MakeTouch(float x, float y, TouchPhase phase, Vector2 delta)
        {
            Touch t = new Touch();
            t.position = new Vector2(x, y);
            t.deltaPosition = delta;
            t.phase = phase;
            return t;
        }

        static void TouchFrame(float x, float y, TouchPhase phase, Vector2 delta)
        {
            nextTouches.Add(MakeTouch(x, y, phase, delta));
            Frame();
        }

        // The arguments as numbers; null when one is not a number or there are fewer than count.
        static float[] Numbers(string[] args, int count, string line)
        {
            float[] n = new float[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                if (!float.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]))
                {
                    n = null;
                    break;
                }
            }
            if (n == null || n.Length < count)
            {
                Console.WriteLine("bad command: " + line);
                return null;
            }
            return n;
        }

        static int FramesFor(float seconds)
        {
            return Math.Max(1, (int)Math.Round(seconds * 30f));
        }

        // One command of the host (README, "Start the game": the list of the host's commands); false when the loop should end.
        public static bool Execute(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string[] a = arg.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float[] n;
            switch (cmd)
            {
                case "":
                    break;
                case "wait":
                    if ((n = Numbers(a, 1, line)) != null)
                    {
                        int frames = FramesFor(n[0]);
                        for (int i = 0; i < frames && !quitRequested; i++)
                        {
                            Frame();
                        }
                    }
                    break;
                case "click":
                    Click(arg);
                    break;
                case "type":
                    GUIDriver.TypeText(arg);
                    Frame();
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse<KeyCode>(arg, true, out key))
                    {
                        Console.WriteLine("unknown key: " + arg);
                        break;
                    }
                    nextKeys.Add(key);
                    Frame();
                    break;
                case "touch":
                    if ((n = Numbers(a, 2, line)) != null)
                    {
                        TouchFrame(n[0], n[1], TouchPhase.Began, Vector2.zero);
                        TouchFrame(n[0], n[1], TouchPhase.Ended, Vector2.zero);
                    }
                    break;
                case "drag":
                    if ((n = Numbers(a, 4, line)) != null)
                    {
                        Drag(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]));
                    }
                    break;
                case "hold":
                    if ((n = Numbers(a, 3, line)) != null)
                    {
                        TouchFrame(n[0], n[1], TouchPhase.Began, Vector2.zero);
                        for (int i = FramesFor(n[2]); i > 0; i--)
                        {
                            TouchFrame(n[0], n[1], TouchPhase.Stationary, Vector2.zero);
                        }
                        TouchFrame(n[0], n[1], TouchPhase.Ended, Vector2.zero);
                    }
                    break;
                case "show":
                    string text = GUIDriver.Describe();
                    Console.Write(text.EndsWith("\n") ? text : text + "\n");
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
            return !quitRequested;
        }

        static void Click(string arg)
        {
            string text = arg;
            int nth = 1;
            int hash = arg.LastIndexOf('#');
            int n;
            if (hash >= 0 && int.TryParse(arg.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out n))
            {
                text = arg.Substring(0, hash);
                nth = n;
            }
            Rect r;
            if (!GUIDriver.FindControl(text, nth, out r))
            {
                Console.WriteLine("no control " + arg);
                return;
            }
            // As in Unity, the control answers when its touch ends, in that same frame.
            Vector2 c = r.center;
            TouchFrame(c.x, Screen.height - c.y, TouchPhase.Began, Vector2.zero);
            nextTouches.Add(MakeTouch(c.x, Screen.height - c.y, TouchPhase.Ended, Vector2.zero));
            Frame(true, c);
        }

        static void Drag(Vector2 from, Vector2 to)
        {
            const int Steps = 5;
            TouchFrame(from.x, from.y, TouchPhase.Began, Vector2.zero);
            Vector2 prev = from;
            for (int i = 1; i <= Steps; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, (float)i / Steps);
                TouchFrame(p.x, p.y, TouchPhase.Moved, p - prev);
                prev = p;
            }
            TouchFrame(to.x, to.y, TouchPhase.Ended, Vector2.zero);
        }

        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!Execute(line))
                {
                    break;
                }
            }
        }
    }
}
