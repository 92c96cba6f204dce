/*
 * An event type with no payload; only its type distinguishes it.
 */
using UnityEngine;

public class MoveTerrainUp : BelderaEvent<MoveTerrainUp>
{
    public MoveTerrainUp()
    {
    }
}
