/*
 * Provides a per-thread System.Random created on first use, an in-place shuffle that uses it, a
 * dictionary lookup with a fallback value, and random picks based on UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Random = System.Random;
 
public static class ThreadSafeRandom
{
    [ThreadStatic] private static Random Local;

    public static Random ThisThreadsRandom
    {
        // The seed mixes the tick count with the thread id and is unchecked, so overflow wraps.
        get { return Local ?? (Local = new Random(unchecked(Environment.TickCount * 31 + System.Threading.Thread.CurrentThread.ManagedThreadId))); }
    }
}
 
public static class MyExtensions
{
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // Because k lies in 0..n, item n can stay in place or swap with an earlier item.
            int k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static K TryGetValueWithDefaultReturn<T, K>(this Dictionary<T, K> dict, T key, K defaultValue = default(K))
    {
        if (dict == null)
            return defaultValue;

        K value;
        if (dict.TryGetValue(key, out value))
            return value;

        return defaultValue;
    }

    public static T GetRandom<T>(this IList<T> myList)
    {
        if (myList == null)
            return default(T);

        // The integer Range excludes its maximum, so an empty list gives index 0 and throws.
        return myList[(UnityEngine.Random.Range(0, myList.Count))];
    }

    public static K GetRandom<T, K>(this Dictionary<T, K> myDict)
    {
        // An empty dictionary yields the default KeyValuePair, so the result is default(K).
        return myDict.ElementAtOrDefault(UnityEngine.Random.Range(0, myDict.Count)).Value;
    }
}
