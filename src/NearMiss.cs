using UnityEngine;

public class NearMissStart : BelderaEvent<NearMissStart> { }
public class NearMissEnd : BelderaEvent<NearMissEnd> { }

/// <summary>
/// A near miss: a falling piece passes the runner's column or a neighbouring one less than distance above its
/// head without hitting it. Tells NearMissStart and NearMissEnd.
/// </summary>
public class NearMiss : MonoBehaviour
{
    public float distance = 1f;
    bool missing;
    MotionControl mc;

    void Start()
    {
        mc = Level.Instance.Mc;
    }

    public bool IsMissing()
    {
        return missing;
    }

    void Update()
    {
        bool now = false;
        for (int i = -1; i <= 1 && !now; i++)
        {
            int step = CollisionResolver.normalizeStep(mc.stepCorrected + i);
            float headY = mc.head.position.y;
            for (float y = headY; y <= headY + distance && !now; y += 0.25f)
                now = mc.col.isInFallingTerrain(step, y);
        }
        if (now != missing)
        {
            missing = now;
            if (missing)
                LevelOperations.Instance.call(NearMissStart.Default);
            else
                LevelOperations.Instance.call(NearMissEnd.Default);
        }
    }
}
