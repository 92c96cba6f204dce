/*
 * Progress bar for the active challenge. Checkers call ChangeProgress every frame, and Update
 * eases the bar's scale toward a target that marks it as idle, active or hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.Challenges
{
public class UIChallengeVisualiser : Singleton<UIChallengeVisualiser>
{
    
    public GameObject visual;
    public float progress;
    public Image progressImage;
    public bool progressChanging;
    private int changeFrame;
    public float targetScale;
    public float scale;
    public float lerpSpeed = 5;
    public float inActiveScale = 0.65f;


    public void OnEnable()
    {
        if(ChallengeManager.GetActualChallenge() == null)
        {
            visual.SetActive(false);
        }
    }

    public void ChangeProgress(float progress)
    {
        // Unchanged progress lowers the target to at most inActiveScale, so a bar that stops
        // moving shrinks back to the idle size.
        if (Mathf.Approximately(progress, this.progress))
        {
            targetScale = Mathf.Min(targetScale, inActiveScale);
            return;
        }
        this.progress = progress;
        progressImage.fillAmount = progress;
        changeFrame = Time.frameCount;

        // Full progress sets the target scale to 0, and Update deactivates the bar once the eased
        // scale is about zero. Zero progress shows the bar at inActiveScale.
        bool toHide = Mathf.Approximately(progress, 1) || this.progress > 1;
        if (!visual.activeSelf && !toHide)
        {
            visual.SetActive(true);
        }
        targetScale = toHide ? 0 : (Mathf.Approximately(progress, 0) ? inActiveScale : 1);
    }

    public void Update()
    {
        progressChanging = changeFrame + 1 >= Time.frameCount;
        // Growing is three times faster than shrinking. Unscaled time keeps the animation running
        // while the game is paused.
        scale = Mathf.Lerp(scale, targetScale, targetScale > scale ? (Time.unscaledDeltaTime * lerpSpeed*3) : Time.unscaledDeltaTime * lerpSpeed);
        visual.transform.localScale = new Vector3(scale, scale, 1);
        if (Mathf.Approximately(scale, 0))
        {
            visual.SetActive(false);
        }
    }
}
}
