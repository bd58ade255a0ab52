using System;
using System.Collections.Generic;

public class ListPlus<T> : List<T>
{
    public T GetRandomValue()
    {
        return this[UnityEngine.Random.Range(0, Count)];
    }

    /// <summary>
    /// A random element of those that match; throws when none does.
    /// </summary>
    public T GetRandomValue(Predicate<T> match)
    {
        List<T> found = FindAll(match);
        return found[UnityEngine.Random.Range(0, found.Count)];
    }

    public void AddValues(IEnumerable<T> items)
    {
        AddRange(items);
    }
}
