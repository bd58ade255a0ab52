// Stand-in for Unity's UnityEngine.AndroidJavaClass and AndroidJavaObject: there is no Java VM, so every use throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            // Unity makes the Java object here; this always throws, so no instance ever exists.
            throw new NotSupportedException("No Java VM: " + className);
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new NotSupportedException("No Java VM");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new NotSupportedException("No Java VM");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new NotSupportedException("No Java VM");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }
}
