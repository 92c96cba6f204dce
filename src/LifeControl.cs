using UnityEngine;

/// <summary>
/// The runner's life: a hit by a piece (or a bonus) kills it unless the shield takes the hit. Death tells
/// DieStart at once and EndGame after dieDuration (real time); a resurrection takes away the piece that
/// killed it, if still falling, and stands the runner on its column again.
/// </summary>
public class LifeControl : MonoBehaviour
{
    public int layerToDetect;
    public float dieDuration = 1f;
    public bool dead;
    public PartHandler killer;

    MotionControl mc;

    void Start()
    {
        mc = GetComponent<MotionControl>();
        LevelOperations.Instance.subscribe<Resurrect>(resurrect);
    }

    public void die(PartHandler killer = null)
    {
        if (!enabled || dead)
            return;
        ShieldField shield = GetComponent<ShieldField>();
        if (shield != null && shield.isShieldActive)
        {
            shield.hit();
            if (killer != null)
                killer.delete();
            return;
        }
        dead = true;
        this.killer = killer;
        mc.isRunning = false;
        mc.setSpeed(0);
        mc.setState(MotionControl.DieState);
        LevelOperations.Instance.call(DieStart.Default);
        RagdollControl ragdoll = GetComponent<RagdollControl>();
        if (ragdoll != null)
            ragdoll.enableRagdoll(true);
        Invoker.InvokeDelayed(endGame, dieDuration, TimeType.RealTime);
    }

    void endGame()
    {
        LevelOperations.Instance.call(EndGame.Default);
    }

    void resurrect()
    {
        if (!dead)
            return;
        dead = false;
        if (killer != null && killer.part != null && !killer.stay)
            killer.delete();
        killer = null;
        RagdollControl ragdoll = GetComponent<RagdollControl>();
        if (ragdoll != null)
            ragdoll.enableRagdoll(false);
        mc.enabled = true;
        Vector3 p = transform.position;
        float top = Level.Instance.terrain.stayTerrain[mc.stepCorrected] * Level.Instance.blockHeight;
        transform.position = new Vector3(p.x, Mathf.Max(p.y, top), p.z);
        mc.setState(MotionControl.IdleState);
    }
}
