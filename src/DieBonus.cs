/*
 * Harmful bonus that makes the runner die. With an active shield, die is called at once. Otherwise
 * the ragdoll turns on, time slows, and after ragdollTime DieDelayled calls die, undoing the
 * ragdoll and slowdown if the runner survived. It may also shake the camera. Spawning requires
 * another bonus to have spawned first, no two in a row, and a max floor above minLevel.
 */
using Bonusator;
using UnityEngine;

public class DieBonus : BonusHandler
{
    private ShieldField playerField;
    public float ragdollTime = 0.2f;
    public float slowTime = 0.05f;
    public float slowTimeTransitionDuration = 0.6f;
    public bool shake = false;
    public int minLevel = 20;
    public float shakeDuration = 0.3f;
    public float shakeAmount = 1f;

    private LifeControl lc;
    private RagdollControl ragdoll;
    private Shaker shaker;

    // Use this for initialization
    public void Awake()
    {
        lc = Level.Instance.Mc.GetComponent<LifeControl>();
        if(lc != null)
        {
            ragdoll = lc.GetComponent<RagdollControl>();
            playerField = lc.GetComponent<ShieldField>();
        }
        shaker = Camera.main.GetComponent<Shaker>();
    }

    public override void action(Bonus info, bool consume = true)
    {
        this.info = info;
        if (playerField != null && playerField.isShieldActive)
        {
            lc.die();
        }
        else
        {
            if (ragdoll != null)
            {
                ragdoll.enableRagdoll(true);
            }
            TimeScaler.Instance.setTime(this.slowTime, this.slowTimeTransitionDuration, false);
            // Measured in real time, so the slowed game time set just above does not lengthen the
            // delay.
            Invoker.InvokeDelayed(new Invokable(this.DieDelayled), this.ragdollTime, TimeType.RealTime);
        }
        if (this.shake && this.shaker != null)
        {
            shaker.Shake(shakeAmount, shakeDuration);
        }
        if (consume)
            this.consume(1);
    }

    private void DieDelayled()
    {
        lc.die();
        // A runner that could not die (time frozen) gets up and the slow motion ends.
        if (!lc.dead)
        {
            if (ragdoll != null)
            {
                ragdoll.enableRagdoll(false);
            }
            TimeScaler.resetToGameTime(this.slowTimeTransitionDuration, false);
        }
    }

    public override bool CanBeSpawned()
    {
        // With minLevel 20, a max floor of 21 allows spawning and 20 does not.
        return BonusSpawner.Instance.lastSpawnedBonus != null && !(BonusSpawner.Instance.lastSpawnedBonus.info.handler is DieBonus) && LevelStats.Instance.maxfloor > minLevel;
    }
}
