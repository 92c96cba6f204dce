/*
 * Event carrying floor and physicFloor values; showMessage defaults to true, though the empty
 * constructor leaves it false.
 */
using UnityEngine;

public class TerrainFloorCompleted : BelderaEvent<TerrainFloorCompleted>
{
    public int floor;
    public int physicFloor;
    public bool showMessage;

    public TerrainFloorCompleted(int floor, int physicFloor, bool showMessage = true)
    {
        this.floor = floor;
        this.physicFloor = physicFloor;
        this.showMessage = showMessage;
    }

    public TerrainFloorCompleted()
    {
    }
}
