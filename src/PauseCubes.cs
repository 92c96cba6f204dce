using UnityEngine;
using ValueAnimator;

/// <summary>
/// Smoothly stops falling pieces for time seconds, then eases back to the stored scale.
/// </summary>
public class PauseCubes : Bonusator.BonusHandler
{
    private float originalTerrainTime;
    private bool paused;
    public float time = 3f;
    public float smoothTimeStart = 0.2f;
    public float smoothTimeEnd = 0.4f;

    public override void action(Bonusator.Bonus info, bool consume = true)
    {
        // The scale is saved before easing so the same value is restored; a pause started again
        // before the last one has eased back keeps the value saved first.
        if (!this.paused)
            this.originalTerrainTime = TimeScaler.Instance.terrainTimeScale;
        this.paused = true;
        ValAnimator.GetDefault().addAnimation(this.transform, delegate(Data context)
        {
            TimeScaler.Instance.terrainTimeScale = Mathf.Lerp(this.originalTerrainTime, 0f, context.progress);
        }, this.smoothTimeStart, null, 0f, null, ValueAnimator.TimeType.RealTime);
        base.Invoke("ResetTerrainSpeedBack", this.time);
    }
    public void ResetTerrainSpeedBack()
    {
        ValAnimator.GetDefault().addAnimation(this.transform, delegate(Data context)
        {
            TimeScaler.Instance.terrainTimeScale = Mathf.Lerp(0f, this.originalTerrainTime, context.progress);
        }, this.smoothTimeEnd, () => this.paused = false, 0f, null, ValueAnimator.TimeType.RealTime);
    }
}
