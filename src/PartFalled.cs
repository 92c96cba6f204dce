/*
 * Event carrying a PartHandler; the empty constructor leaves handler null.
 */
using UnityEngine;

public class PartFalled : BelderaEvent<PartFalled>
{
    public PartHandler handler;

    public PartFalled()
    {
    }

    public PartFalled(PartHandler handler)
    {
        this.handler = handler;
    }
}
