/*
 * Stack of part handlers that keeps its own count and a cached top, so Peek returns null when
 * empty instead of throwing; Pop throws away entries whose part is null and returns null if only
 * such entries remained.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColumnStack : Stack<PartHandler> {
    private int count = 0;
    private PartHandler peekCache = null;

    new public void Push(PartHandler handler) {
        ++count;
        peekCache = handler;
        base.Push(handler);
    }

    new public PartHandler Pop() {
        // Skip fallen not valid.
        while (true) {
            PartHandler p = base.Pop();
            --count;
            if (count < 0) {
                // Guard against a negative count.
                count = 0;
            }
            // Refreshes the cache, dropping the tops whose part is gone.
            peekCache = count == 0 ? null : base.Peek();
            // Each stale top popped here also lowers count, keeping it in step with the base
            // stack.
            while (peekCache != null && peekCache.part == null) {
                base.Pop();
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
