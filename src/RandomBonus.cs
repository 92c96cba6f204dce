using Bonusator;
using UnityEngine;

public class RandomBonus : BonusHandler
{
    private bool picking;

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
        // Its own point cannot be picked meanwhile, so the pick stops with another point or with
        // none when no other bonus can spawn.
        picking = true;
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
        picking = false;
        if (consume)
            this.consume(1);
    }

    public override bool CanBeSpawned()
    {
        return !picking;
    }
}
