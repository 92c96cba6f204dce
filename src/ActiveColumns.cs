using System;
using System.Collections.Generic;
using Beldera;
using UnityEngine;

/// <summary>
/// Class to maintain active fall handlers.
/// </summary>
public class ActiveColumns {
    /// <summary>
    /// For each column, set of the active falls, plus TurboFill.
    /// </summary>
    public ColumnQueue[] activeFallings;

    /// <summary>
    /// For each column, set of the active falls, no TurboFill.
    /// </summary>
    public ColumnQueue[] strictActiveFallings;

    /// <summary>
    /// For each column, fall TB, no TurboFill.
    /// </summary>
    public ColumnStack[] lastStayHandlers;

    /// <summary>
    /// For each column, last TB, plus TurboFill.
    /// </summary>
    public ColumnStack[] lastActiveHandlers;

    /// <summary>
    /// Guards init so the arrays are built only once.
    /// </summary>
    private bool inited = false;
    private static ActiveColumns _instance;

    private ActiveColumns() {}

    // Lazy Pattern, so we control the outside initialization.
    public static ActiveColumns getInstance() {
        if (_instance == null) {
            _instance = new ActiveColumns();
        }
        return _instance;
    }

    /// <summary>
    /// Replaces every column's containers with empty ones. The array sizes stay as first built.
    /// </summary>
    public void reset() {
        init();
        for (int i = 0; i < Level.Instance.circleSteps; ++i) {
            activeFallings[i] = new ColumnQueue();
            strictActiveFallings[i] = new ColumnQueue();
            lastStayHandlers[i] = new ColumnStack();
            lastActiveHandlers[i] = new ColumnStack();
        }
    }

    /// <summary>
    /// Sizes every array by circleSteps when first used, so Level.Instance must already exist by
    /// then.
    /// </summary>
    private void init() {
        if (!inited) {
            activeFallings = new ColumnQueue[Level.Instance.circleSteps];
            strictActiveFallings = new ColumnQueue[Level.Instance.circleSteps];
            lastStayHandlers = new ColumnStack[Level.Instance.circleSteps];
            lastActiveHandlers = new ColumnStack[Level.Instance.circleSteps];
            for (int i = 0; i < Level.Instance.circleSteps; ++i) {
                activeFallings[i] = new ColumnQueue();
                strictActiveFallings[i] = new ColumnQueue();
                lastStayHandlers[i] = new ColumnStack();
                lastActiveHandlers[i] = new ColumnStack();
            }
            inited = true;
        }
    }

    /// <summary>
    /// Check if there is any active part at given position.
    /// </summary>
    /// <param name="step">Position.</param>
    /// <returns>Flag for active part.</returns>
    public bool isActive(int step) {
        // Other public methods call init too, because any of them may be the first to run.
        init();
        // No need for mod, column falls verify this previously
        return activeFallings[step] != null && activeFallings[step].Count != 0;
    }

    /// <summary>
    /// Get the part handler at given position.
    /// </summary>
    /// <param name="step">Position.</param>
    /// <returns>The handler.</returns>
    public PartHandler get(int step) {
        init();
        // Returns the cached head, which is null for an empty column.
        return activeFallings[step] == null ? null : activeFallings[step].Peek();
    }

    /// <summary>
    /// Add a new part handler, for part length, at given position.
    /// </summary>
    /// <param name="handler">Part handler for falling part.</param>
    /// <param name="position">Start position for falling part.</param>
    /// <param name="length">Length for falling part.</param>
    public void add(PartHandler handler, int position, int length) {
        init();
        for (int i = 0; i < length; i++) {
            // Wraps around the ring: with 12 steps, position 11 and length 3 fill columns 11, 0
            // and 1.
            int p = CaMath.mod(position + i, Level.Instance.circleSteps);
            this.activeFallings[p].Enqueue(handler);
            this.strictActiveFallings[p].Enqueue(handler);
            // Stack top always holds the latest handler to land on this column.
            this.lastActiveHandlers[p].Push(handler); // Overriden if there is yet another filling one.
        }
    }

    /// <summary>
    /// Check if it is possible to add a new falling column.
    /// </summary>
    /// <param name="position">Start position.</param>
    /// <param name="length">Length of part.</param>
    /// <returns>True if it is possible to place a new part.</returns>
    public bool canPlace(int position, int length) {
        init();
        for (int i = 0; i < length; i++) {
            int p = CaMath.mod(position + i, Level.Instance.circleSteps);
            // A column with any falling handler blocks placement.
            if (this.activeFallings[p].Peek() != null) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// How many falling neighbours the part at the given position will have?
    /// Caller must guarantee that the new column can be placed.
    /// </summary>
    /// <param name="position">Falling columns start position.</param>
    /// <param name="length">Falling columns length.</param>
    /// <returns>The number of columns that will be (at first glance) on top of
    /// others after falling.</returns>
    public int numOfFallingNeigbours(int position, int length) {
        int neigbours = 0;

        init();
        // Left neighbour.
        if (this.activeFallings[CollisionResolver.normalizeStep(position - 1)].Peek() != null) {
            neigbours++;
        }

        // Right neighbour.
        if (this.activeFallings[CollisionResolver.normalizeStep(position + length)].Peek() != null) {
            neigbours++;
        }

        return neigbours;
    }

    /// <summary>
    /// Remove from active falls. Terrain stays.
    /// </summary>
    /// <param name="handler">Handler for ending parts.</param>
    public void passToStay(PartHandler handler) {
        // Removes only from activeFallings; strictActiveFallings keeps the handler.
        init();
        // Defensive against multiple columns per step.
        // Search for correspondent PartHandler, then peel queue up to TB.
        for (int i = 0; i < this.activeFallings.Length; ++i) {
            if (this.activeFallings[i] != null) {
                if (this.activeFallings[i].Peek() == handler
                        || this.activeFallings[i].Contains(handler)) {
                    PartHandler removed = null;
                    // Drops every entry ahead of the handler, so it also removes stale entries
                    // queued before it.
                    while (removed != handler) {
                        removed = this.activeFallings[i].Dequeue();
                    }

                    // Now plant the TB
                    handler.terrainGenerator.stayTerrain[i] =
                            Mathf.Max(handler.terrainAfter[i], handler.terrainGenerator.stayTerrain[i]);
                    // Terrain is planted per column first, then the max floor is updated once that
                    // column has changed.
                    handler.terrainGenerator.updateMaxFloor();
                    
                    // Set last handler stack for column i
                    if (this.lastStayHandlers[i] == null) {
                        this.lastStayHandlers[i] = new ColumnStack();
                    }
                    // Records the handler as the latest one to settle on this column.
                    this.lastStayHandlers[i].Push(handler);
                    
                }
            }
        }
    }

    /// <summary>
    /// Remove from active fallings. All columns are removed.
    /// TB does not change.
    /// </summary>
    /// <param name="handler">Handler for ending parts.</param>
    public void setStay(PartHandler handler) {
        // Sends PartFalled before the queues change.
        init();
        
        LevelOperations.Instance.call(new PartFalled(handler));
        
        // Defensive against multiple columns per step.
        for (int i = 0; i < this.activeFallings.Length; ++i) {
            // Terrain contour only uses strict falls, because TurboFill falls may fill
            // holes that we cannot reach ourselves.
            if (this.strictActiveFallings[i] != null) {
                if (this.strictActiveFallings[i].Peek() == handler
                        || this.strictActiveFallings[i].Contains(handler)) {
                    PartHandler removed = null;
                    // Loops until this handler comes out, dropping the earlier entries on the way.
                    while (removed != handler) {
                        removed = this.strictActiveFallings[i].Dequeue();
                    }

                    // Now plant the TB
                    handler.terrainGenerator.stayTerrain[i] =
                            Mathf.Max(handler.terrainAfter[i], handler.terrainGenerator.stayTerrain[i]);
                }
            }
            // Remove from active list (head), even if it is TurboFill.
            if (this.activeFallings[i] != null) {
                if (this.activeFallings[i].Peek() == handler
                        || this.activeFallings[i].Contains(handler)) {
                    PartHandler removed = null;
                    while (removed != handler) {
                        removed = this.activeFallings[i].Dequeue();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Remove from active falls and delete the handlers that were queued behind it.
    /// </summary>
    /// <param name="handler">Handler for ending parts.</param>
    public void destroy(PartHandler handler) {
        init();
        // A set, so a handler found behind this one in several columns is deleted only once.
        HashSet<PartHandler> found = new HashSet<PartHandler>();
        for (int i = 0; i < this.activeFallings.Length; ++i) {
            // Only acts where the handler is at the head; deeper entries stay.
            if (this.strictActiveFallings[i] != null && this.strictActiveFallings[i].Peek() == handler) {
                this.strictActiveFallings[i].Dequeue();
                if (this.strictActiveFallings[i].Count > 0) {
                    found.Add(this.strictActiveFallings[i].Peek());
                }
            }
            if (this.activeFallings[i] != null && this.activeFallings[i].Peek() == handler) {
                this.activeFallings[i].Dequeue();
                if (this.activeFallings[i].Count > 0) {
                    found.Add(this.activeFallings[i].Peek());
                }
            }
            if (this.lastStayHandlers[i] != null && this.lastStayHandlers[i].Peek() == handler) {
                this.lastStayHandlers[i].Pop();
            }
            if (this.lastActiveHandlers[i] != null && this.lastActiveHandlers[i].Peek() == handler) {
                this.lastActiveHandlers[i].Pop();
            }
        }
        // Deleting happens after the scan so the queues are not changed while they are walked.
        foreach (PartHandler follower in found) {
            follower.delete();
        }
    }
}
