/*
 * Event holding a PartHandler, set only by the one-argument constructor.
 */
using UnityEngine;

public class PartSpawned : BelderaEvent<PartSpawned>
{
    public PartHandler handler;

    public PartSpawned()
    {
    }

    public PartSpawned(PartHandler handler)
    {
        this.handler = handler;
    }
}
