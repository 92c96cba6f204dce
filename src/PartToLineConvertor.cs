using UnityEngine;

/// <summary>
/// The rows complete all around the ring: when a row is added under the tower they sink with the ground.
/// </summary>
public class PartToLineConvertor : Singleton<PartToLineConvertor, DestroyOnLoad>
{
    public int maxCompleteLine
    {
        get { return Level.Instance.terrain.maxFloorPhysic; }
    }

    /// <summary>
    /// Moves the landed pieces lying wholly below the line down by step.
    /// </summary>
    public void moveFinalLineDown(float step, int line)
    {
        foreach (PartHandler handler in Level.Instance.terrain.handlers)
        {
            if (isBelow(handler, line))
                handler.transform.position += Vector3.down * step;
        }
    }

    /// <summary>
    /// Puts the sunk pieces back on whole rows.
    /// </summary>
    public void alignLines()
    {
        float bh = Level.Instance.blockHeight;
        foreach (PartHandler handler in Level.Instance.terrain.handlers)
        {
            if (handler != null && handler.stay)
            {
                Vector3 p = handler.transform.position;
                handler.transform.position = new Vector3(p.x, Mathf.Round(p.y / bh) * bh, p.z);
            }
        }
    }

    static bool isBelow(PartHandler handler, int line)
    {
        if (handler == null || !handler.stay || handler.part == null)
            return false;
        int top = 0;
        foreach (int h in handler.part.heights[handler.rotation])
            top = Mathf.Max(top, h);
        return handler.transform.position.y + top * Level.Instance.blockHeight <= line * Level.Instance.blockHeight + 0.01f;
    }
}
