/*
 * Event carrying an integer height; the terrain scanner publishes it with the player's new floor.
 */
using UnityEngine;

public class PlayerHeightChanged : BelderaEvent<PlayerHeightChanged>
{
    public int height;

    public PlayerHeightChanged(int height)
    {
        this.height = height;
    }
    public PlayerHeightChanged(){
    }
}
