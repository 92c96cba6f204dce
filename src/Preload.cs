/*
 * Hands out list items in turn, logging an error and returning null when empty.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Preload<T> : List<T> where T : class
{
    int iterator = 0;

    public T get()
    {
        if (this.Count == 0)
        {
            Debug.LogError("Preload doesn't contain any preloaded object!");
            return null;
        }

        // iterator holds the last index plus one; with Count 3, calls return items 0, 1, 2, 0.
        iterator = iterator + 1 > Count ? 1 : iterator + 1;

        return this[iterator - 1];
    }
}
