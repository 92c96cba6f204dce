using UnityEngine;

/// <summary>
/// Representation of current terrain stage.
/// </summary>
public class TerrainState
{
    /// <summary>
    /// Terrain ground state
    /// </summary>
    public int[] stayTerrain;

    /// <summary>
    /// Here we store which part it is and how is it transformed
    /// </summary>
    public PartHandler.Record[] parts;

    /// <summary>
    /// Both arrays stay null until the caller fills them.
    /// </summary>
    public TerrainState()
    {
    }
}
