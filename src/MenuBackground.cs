/*
 * Drives the menu background material. Each frame _WhiteAmount eases from 0 toward 1, and after
 * any setColor call or resetBackground, _Color1 and _Color2 move toward their targets. LevelSelect
 * supplies per-level colours and calls resetBackground when hidden.
 */
using UnityEngine;

public class MenuBackground : MonoBehaviour {
    public Material backMat;
    public float smoothAmount = 0.0F;
    public Color originalColor1;
    public Color originalColor2;
    public Color targetColor1;
    public Color targetColor2;
    private float vel;
    private bool changed = false;
    public float colorSpeed = 1;
    // Use this for initialization
    void Start () {
        // _WhiteAmount restarts at 0 and then rises with SmoothDamp over roughly smoothAmount
        // seconds.
        backMat.SetFloat("_WhiteAmount", 0);
        backMat.SetColor("_Color1", originalColor1);
        backMat.SetColor("_Color2", originalColor2);
        targetColor1 = originalColor1;
        targetColor2 = originalColor2;
    }

    // Update is called once per frame
    void Update () {
        backMat.SetFloat("_WhiteAmount", Mathf.SmoothDamp(backMat.GetFloat("_WhiteAmount"), 1, ref vel, smoothAmount));
        if (changed) {
            // Lerp by colorSpeed times deltaTime covers a fixed fraction of the remaining gap each
            // frame, for example about 1.7% at colorSpeed 1 and 60 fps, so the colours close in
            // gradually.
            backMat.SetColor("_Color1", Color.Lerp(backMat.GetColor("_Color1"), targetColor1, colorSpeed * Time.deltaTime));
            backMat.SetColor("_Color2", Color.Lerp(backMat.GetColor("_Color2"), targetColor2, colorSpeed * Time.deltaTime));
            // changed clears only once both colours compare equal to their targets.
            if (backMat.GetColor("_Color1") == targetColor1 && backMat.GetColor("_Color2") == targetColor2) {
                changed = false;
            }
        }
    }

    public void setColor1(Color c) {
        targetColor1 = c;
        changed = true;
    }

    public void setColor2(Color c) {
        targetColor2 = c;
        changed = true;
    }

    /// <summary>
    /// Sends both colours back to the ones applied at Start.
    /// </summary>
    public void resetBackground() {
        targetColor1 = originalColor1;
        targetColor2 = originalColor2;
        changed = true;
    }
}
