using UnityEngine;
using System;

/// <summary>
/// Representation of side mask of cube
/// </summary>
[Serializable]
public struct SideMask
{
    public bool front;
    public bool back;
    public bool left;
    public bool right;
    public bool top;
    public bool bottom;

    /// <summary>
    /// Helper for all sides
    /// </summary>
    public static SideMask All
    {
        // Builds a fresh value on every access, so changing the result never alters later calls.
        get
        {
            return new SideMask()
            {
                back = true,
                bottom = true,
                front = true,
                left = true,
                right = true,
                top = true
            };
        }
    }

    /// <summary>
    /// Helper for left side
    /// </summary>
    public static SideMask Left
    {
        get
        {
            // Only left is set; all other faces stay false.
            return new SideMask() { left = true };
        }
    }

    /// <summary>
    /// Helper for right side
    /// </summary>
    public static SideMask Right
    {
        get
        {
            return new SideMask() { right = true };
        }
    }

    /// <summary>
    /// Helper for back side
    /// </summary>
    public static SideMask Back
    {
        get
        {
            return new SideMask() { back = true };
        }
    }

    /// <summary>
    /// Helper for front side
    /// </summary>
    public static SideMask Front
    {
        get
        {
            return new SideMask() { front = true };
        }
    }

    /// <summary>
    /// Helper for top side
    /// </summary>
    public static SideMask Top
    {
        get
        {
            return new SideMask() { top = true };
        }
    }

    /// <summary>
    /// Helper for bottom side
    /// </summary>
    public static SideMask Bottom
    {
        get
        {
            return new SideMask() { bottom = true };
        }
    }
}
