// Stand-in for Prime31's array helper toList.
using System.Collections.Generic;

namespace Prime31
{
    public static class ArrayExtensions
    {
        // An array left unset in the inspector is empty in a Unity build, so null gives an empty list.
        public static List<T> toList<T>(this T[] array)
        {
            if (array == null)
            {
                return new List<T>();
            }
            return new List<T>(array);
        }
    }
}
