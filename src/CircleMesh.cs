using System;
using UnityEngine;

/// <summary>
/// Data holder class for the 3D representation of falling and stay parts.
/// Construct complete meshes with rotations, in the player (centered on x and z).
/// Used multiple times as variations for stay parts and falling columns.
/// </summary>
[Serializable]
public class CircleMesh : UnityEngine.Object {
    /// <summary>
    /// Mesh name stands for the whole object name; mesh must be set before name is read.
    /// </summary>
    public Mesh mesh;
    /// <summary>
    /// Two-dimensional grids of mesh variations, one per orientation.
    /// </summary>
    public Mesh[,] frontParts;      // Frontal motion: front oriented.
    public Mesh[,] rearParts;       // Rear  motion: rear oriented.
    public Mesh[,] topParts;        // Top view, front oriented.

    public string name {
        get { return mesh.name; }
    }
}
