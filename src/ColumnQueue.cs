using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Support Queue for fall columns.
/// </summary>
public class ColumnQueue : Queue<PartHandler> {
    private int count = 0;
    private PartHandler peekCache = null;

    /// <summary>
    /// The head only changes when the queue was empty, so the cache is set on the first entry only.
    /// </summary>
    new public void Enqueue(PartHandler handler) {
        if (count == 0) {
            peekCache = handler;
        }
        ++count;
        base.Enqueue(handler);
    }

    /// <summary>
    /// Dequeues until it finds a handler whose part still exists. Returns null if the queue empties
    /// first.
    /// </summary>
    new public PartHandler Dequeue() {
        // Skip fallen not valid.
        while (true) {
            --count;
            if (count < 0) {
                // Guard against a negative count.
                count = 0;
            }
            PartHandler p = base.Dequeue();
            // Refreshes the head cache, dropping the heads whose part is gone.
            peekCache = count == 0 ? null : base.Peek();
            while (peekCache != null && peekCache.part == null) {
                // Skip an invalid head.
                base.Dequeue();
                peekCache = --count == 0 ? null : base.Peek();
            }
            if (p.part != null) {
                return p;
            }
            if (count == 0) {
                return null;
            }
        }
    }

    new public PartHandler Peek() {
        return peekCache;
    }
}
