using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each column keeps its own count and a cached top, so Peek stays valid even after entries are
/// skipped.
/// </summary>
public class ColumnStack : Stack<PartHandler> {
    private int c = 0;
    private PartHandler peekCache = null;

    /// <summary>
    /// The new handler is always the top, so the cache is set straight away.
    /// </summary>
    new public void Push(PartHandler handler) {
        ++c;
        peekCache = handler;
        base.Push(handler);
    }

    /// <summary>
    /// Pops until it finds a handler whose part still exists. Returns null if the stack empties
    /// first.
    /// </summary>
    new public PartHandler Pop() {
        // Skip fallen not valid.
        while (true) {
            PartHandler p = base.Pop();
            --c;
            if (c < 0) {
                // Guard against a negative count.
                c = 0;
            }
            // Refreshes the cache, dropping the tops whose part is gone.
            peekCache = c == 0 ? null : base.Peek();
            while (peekCache != null && peekCache.part == null) {
                base.Pop();
                peekCache = --c == 0 ? null : base.Peek();
            }
            if (p.part != null) {
                return p;
            }
            if (c == 0) {
                return null;
            }
        }
    }

    new public PartHandler Peek() {
        return peekCache;
    }
}
