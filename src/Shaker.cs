/*
 * Jitters the object's local position for a set time. Shake records the start position, resets
 * progress and enables the component. LateUpdate then applies a random offset each frame, rotated
 * by the object's rotation and scaled by the amount and by the curve at the current progress.
 * Progress advances on unscaled time. At 1 the component disables itself, restores the inspector
 * duration and, if fromBeginningPosition is set, snaps back to the start.
 */
using UnityEngine;

using Beldera;
using Beldera.Common;

using AdvancedInspector;

public class Shaker : MonoBehaviour
{
    public Vector3 minMove;
    public Vector3 maxMove;

    public bool fromBeginningPosition;

    public float duration;
    [SerializeField] public AnimationCurve curve;
    
    
    private Vector3 beginningPosition = Vector3.zero;
    /// <summary>
    /// -1 means the inspector duration has not been captured yet; the first Shake saves it so that
    /// per-call durations can be undone.
    /// </summary>
    private float originalDuration = -1;
    private float progress = 0;
    private float amountScaler;


    [Inspect]
    public void ShakeWithAmount(float amount)
    {
        Shake(amount, duration);
    }
    [Inspect]
    public void ShakeWithDuration(float shakeDuration)
    {
        Shake(1, shakeDuration);
    }

    [Inspect]
    public void Shake()
    {
        Shake(1, duration);
    }

    public void Shake(float amount, float shakeDuration)
    {
        if (originalDuration < 0)
        {
            originalDuration = duration;
        }

        beginningPosition = transform.localPosition;
        progress = 0;
        enabled = true;
        duration = shakeDuration;
        amountScaler = amount;
    }

    public void LateUpdate()
    {
        if (float.IsInfinity(progress))
        {
            progress = 0;
        }
        Vector3 nextPower = amountScaler * (
            transform.rotation * new Vector3(
                Mathf.Lerp(minMove.x, maxMove.x, Random.value),
                Mathf.Lerp(minMove.y, maxMove.y, Random.value),
                Mathf.Lerp(minMove.z, maxMove.z, Random.value)
            )
        * curve.Evaluate(progress));

        if (fromBeginningPosition)
        {
            transform.localPosition = beginningPosition + nextPower;
        }
        else
        {
            // In this mode the offsets add up frame after frame, and the position is not restored
            // at the end.
            transform.localPosition += nextPower;
        }

        // With a duration of 0.5 at 60 frames per second, each frame adds about 0.033, so the
        // shake ends after about 30 frames.
        progress += Time.unscaledDeltaTime / duration;

        if (progress >= 1)
        {
            enabled = false;
            if (originalDuration > 0)
            {
                duration = originalDuration;
            }

            if (fromBeginningPosition)
            {
                transform.localPosition = beginningPosition;
            }
        }
    }
}
