/*
 * Wraps one Animator so that every parameter write goes through here and is also recorded while
 * history is set. It holds hashes for the parameters the runner uses. Reads are passed straight to
 * the Animator and never recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The runner's animator parameters by hash. Every write is also kept in history while a recording
/// has set it (GlobalReplay).
/// </summary>
public class MotionParam
{
    public enum Kind { Trigger, Bool, Float, Int }

    [Serializable]
    public class Value
    {
        public float time;
        public int hash;
        public Kind type;
        /// <summary>
        /// Every kind is stored as a float: a trigger is 1 when set and 0 when reset, a bool is 1
        /// or 0, and an int is its value.
        /// </summary>
        public float value;
    }

    /// <summary>
    /// Hashes are computed once per instance, so callers can pass them without hashing strings each
    /// frame.
    /// </summary>
    public readonly int universal1 = Animator.StringToHash("universal1");
    public readonly int universal2 = Animator.StringToHash("universal2");
    public readonly int drawingGesture = Animator.StringToHash("drawingGesture");
    public readonly int gesture = Animator.StringToHash("gesture");
    public readonly int cornerCrash = Animator.StringToHash("cornerCrash");
    public readonly int cornerFall = Animator.StringToHash("cornerFall");
    public readonly int betterRoll = Animator.StringToHash("betterRoll");
    public readonly int fall0 = Animator.StringToHash("fall0");
    public readonly int terrainPlayer = Animator.StringToHash("terrainPlayer");
    public readonly int terrainB0 = Animator.StringToHash("terrainB0");
    public readonly int terrainB1 = Animator.StringToHash("terrainB1");
    public readonly int terrainB2 = Animator.StringToHash("terrainB2");
    public readonly int terrain0 = Animator.StringToHash("terrain0");
    public readonly int terrain1 = Animator.StringToHash("terrain1");
    public readonly int terrain2 = Animator.StringToHash("terrain2");
    public readonly int terrain3 = Animator.StringToHash("terrain3");
    public readonly int terrain4 = Animator.StringToHash("terrain4");
    public readonly int distance = Animator.StringToHash("distance");
    public readonly int distanceBack = Animator.StringToHash("distanceBack");
    public readonly int distanceEdge = Animator.StringToHash("distanceEdge");

    /// <summary>
    /// Null means no recording; assigning a list starts recording, and every later write is added
    /// to it.
    /// </summary>
    public List<Value> history;

    readonly Animator animator;

    public MotionParam(Animator animator)
    {
        this.animator = animator;
    }

    void record(int hash, Kind type, float value)
    {
        if (history != null)
        {
            // Each entry is stamped with GlobalReplay.time at the moment of the write.
            history.Add(new Value() { time = GlobalReplay.time, hash = hash, type = type, value = value });
        }
    }

    public void SetTrigger(int hash)
    {
        animator.SetTrigger(hash);
        // The Animator is written first, so a recording does not change what plays.
        record(hash, Kind.Trigger, 1);
    }

    public void ResetTrigger(int hash)
    {
        animator.ResetTrigger(hash);
        record(hash, Kind.Trigger, 0);
    }

    public bool GetBool(int hash)
    {
        return animator.GetBool(hash);
    }

    public int GetInteger(int hash)
    {
        return animator.GetInteger(hash);
    }

    public void SetBool(int hash, bool value)
    {
        animator.SetBool(hash, value);
        record(hash, Kind.Bool, value ? 1 : 0);
    }

    public void SetFloat(int hash, float value)
    {
        animator.SetFloat(hash, value);
        record(hash, Kind.Float, value);
    }

    public void SetInteger(int hash, int value)
    {
        animator.SetInteger(hash, value);
        // Stored as a float, which holds ints exactly only up to 16,777,216 in magnitude.
        record(hash, Kind.Int, value);
    }
}
