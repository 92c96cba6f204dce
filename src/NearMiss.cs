using UnityEngine;

public class NearMissStart : BelderaEvent<NearMissStart> { }
public class NearMissEnd : BelderaEvent<NearMissEnd> { }

/// <summary>
/// A near miss: a falling piece passes the runner's column or a neighbouring one less than distance above its
/// head without hitting it. Tells NearMissStart, and NearMissEnd unless the piece landed on the runner.
/// </summary>
public class NearMiss : MonoBehaviour
{
    public float distance = 1f;
    bool missing;
    float top;
    MotionControl mc;
    LifeControl lc;

    void Start()
    {
        mc = Level.Instance.Mc;
        lc = mc.GetComponent<LifeControl>();
    }

    public bool IsMissing()
    {
        return missing;
    }

    void Update()
    {
        bool now = false;
        float headY = mc.head.position.y;
        // A begun near miss keeps the band's top it had: a runner landing from a jump lowers its head, yet the piece
        // above may still land on it. A dead runner misses nothing.
        float bandTop = missing ? Mathf.Max(top, headY + distance) : headY + distance;
        for (int i = -1; i <= 1 && !now && !lc.dead; i++)
        {
            int step = CollisionResolver.normalizeStep(mc.stepCorrected + i);
            for (float y = headY; y <= bandTop && !now; y += 0.25f)
                now = mc.col.isInFallingTerrain(step, y);
        }
        if (now != missing)
        {
            missing = now;
            top = headY + distance;
            if (missing)
                LevelOperations.Instance.call(NearMissStart.Default);
            else if (!lc.dead)
                LevelOperations.Instance.call(NearMissEnd.Default);
        }
    }
}
