using Bonusator;
using UnityEngine;

public class RandomBonus : BonusHandler
{

    public void Awake()
    {
    }

    /// <summary>
    /// Applies the effect of another random bonus, skipping this one. Stock is consumed for both
    /// when consume is set.
    /// </summary>
    public override void action(Bonus info, bool consume = true)
    {
        this.info = info;
        BonusSpawner handler = BonusSpawner.Instance;
        // Stops if no bonus can spawn; otherwise retries until a different point comes up.
        while(true)
        {
            AbstractBonusPoint point = handler.PickRandomBonus();
            if(point == null)
            {
                break;
            }
            if(point.info != info)
            {
                point.info.handler.action(point.info, consume);
                break;
            }
        }
        if (consume)
            this.consume(1);
    }

    public override bool CanBeSpawned()
    {
        return true;
    }
}
