/*
 * Keeps an ordered list of UnityEvents and runs one of them per Dequeue call, advancing a cursor.
 * Items are never removed, and once the cursor passes the end, Dequeue does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Beldera;
using System;

public class QueueActions : MonoBehaviour
{
    [SerializeField] public List<UnityEvent> queue;

    [NonSerialized] public int position = 0;

    public void Enqueue(UnityAction call)
    {
        var item = new UnityEvent();
        item.AddListener(call);
        queue.Add(item);
    }
    public void Enqueue(UnityEvent item)
    {
        queue.Add(item);
    }
    public void Dequeue()
    {
        if (position >= queue.Count)
        {
            return;
        }
        queue[position].Invoke();
        ++position;
    }
}
