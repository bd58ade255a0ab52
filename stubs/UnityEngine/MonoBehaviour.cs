// Stand-in for Unity's UnityEngine.Behaviour, MonoBehaviour and coroutines (Coroutine, YieldInstruction, WaitForSeconds): messages by name, run by the Player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Behaviour, this one has no enabled property. Every script therefore counts as
    /// enabled, and Wake sends OnEnable whenever the object is active in the hierarchy and not
    /// destroyed.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        static Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal bool awoken;
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        // Unity's messages: found by name on the class or its bases, private ones included.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                methodCache[type] = byName;
            }
            string key = argCount == 0 ? name : name + "/" + argCount;
            MethodInfo found;
            if (byName.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            byName[key] = found;
            return found;
        }

        internal bool HasMessage(string name)
        {
            return FindMethod(GetType(), name, 0) != null;
        }

        internal void Call(string name)
        {
            MethodInfo m = FindMethod(GetType(), name, 0);
            if (m != null)
            {
                Invoke(m, null);
            }
        }

        internal void CallWith(string name, object arg)
        {
            MethodInfo m = FindMethod(GetType(), name, 1);
            if (m != null)
            {
                Invoke(m, new object[] { arg });
            }
            else
            {
                Call(name);
            }
        }

        // An exception in a message is logged and the frame goes on, as in Unity.
        object Invoke(MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (!destroyed && go.activeInHierarchy)
            {
                Call("OnEnable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError(string.Format("Coroutine '{0}' couldn't be started!", methodName));
                return null;
            }
            return StartCoroutine((IEnumerator)Invoke(m, null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!go.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", go.name));
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.methodName == methodName)
                {
                    c.done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines)
            {
                c.done = true;
            }
            coroutines.Clear();
        }

        // Resumes the coroutines whose wait is over; returns whether any resumed.
        internal bool RunCoroutines(bool onlyNested)
        {
            bool any = false;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!destroyed && (!onlyNested || c.waitingOn != null) && c.Ready())
                {
                    c.Step();
                    any = true;
                }
            }
            coroutines.RemoveAll(IsDone);
            return any;
        }

        static bool IsDone(Coroutine c)
        {
            return c.done;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        MonoBehaviour owner;
        IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal Coroutine waitingOn;
        object current;
        float resumeAt;
        int stepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        internal bool Ready()
        {
            if (done)
            {
                return false;
            }
            if (waitingOn != null)
            {
                return waitingOn.done;
            }
            if (current is WaitForSeconds)
            {
                return Time.time >= resumeAt - 1e-4f;
            }
            // Loads and downloads are done at once.
            if (current is AsyncOperation || current is WWW)
            {
                return true;
            }
            return Time.frameCount > stepFrame;
        }

        internal void Step()
        {
            stepFrame = Time.frameCount;
            waitingOn = null;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || done)
            {
                done = true;
                return;
            }
            current = routine.Current;
            WaitForSeconds wait = current as WaitForSeconds;
            if (wait != null)
            {
                resumeAt = Time.time + wait.seconds;
            }
            IEnumerator nested = current as IEnumerator;
            if (nested != null)
            {
                waitingOn = owner.StartCoroutine(nested);
            }
            Coroutine other = current as Coroutine;
            if (other != null)
            {
                waitingOn = other;
            }
        }
    }
}
