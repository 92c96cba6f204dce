/*
 * Shows one hint per scene load, rotating through the hint database with a counter kept in
 * PlayerPrefs. It hides itself after a timed fade, or once its position drives its opacity to
 * zero.
 */
using UnityEngine;
using TMPro;
using Beldera.JSONBase;
public class HintBulb : MonoBehaviour
{
    public const string hintKey = "hintNumber";
    public CanvasGroup opacityGroup;
    public TMP_Text text;
    public float autoHideAfter = 8;
    public float startAlphaPosition = 0.5f;
    public float endAlphaPosition;
    public float noHideEarlierThen = 3;
    Hint currentHint;
    RectTransform tr;
    int hintNumber;
    public void Start()
    {
        tr = GetComponent<RectTransform>();
        var db = JSONBaseManager.getDatabase<Hint>();
        // Wraps the stored counter into range. For example, stored 7 with 5 hints gives 2, and 3
        // is saved for next time.
        hintNumber = PlayerPrefs.GetInt(hintKey, 0) % db.getCount();
        int i = 0;
        foreach(var kv in db.data)
        {
            if(i == hintNumber)
            {
                currentHint = kv.Value;
                text.SetTranslatedText(currentHint.text);
            }
            i++;
        }
        PlayerPrefs.SetInt(hintKey, hintNumber + 1);
        if(autoHideAfter > 0.01f)
        {
            Invoke("CheckAutoHide", autoHideAfter);
        }
    }
    public void CheckAutoHide()
    {
        if(gameObject.activeSelf)
        {
            // Disabling stops Update from resetting opacityGroup.alpha during the fade; the
            // callback then deactivates the object.
            enabled = false;
            ValueAnimator.ValAnimator.GetDefault().addAnimation(tr, new ValueAnimator.GroupOpacity(0), 1, () => { gameObject.SetActive(false); } );
        }
    }
    public void Update()
    {
        // Height as a fraction of the screen, mapped and clamped so the bulb is transparent at
        // startAlphaPosition and opaque at endAlphaPosition. With 0.5 and 0, a height of 0.25
        // gives alpha 0.5.
        float alpha = Mathf.InverseLerp(startAlphaPosition, endAlphaPosition, tr.anchoredPosition.y / Screen.height);
        opacityGroup.alpha = alpha;
        if(alpha < 0.001 && Time.timeSinceLevelLoad > noHideEarlierThen)
        {
            gameObject.SetActive(false);
        }
    }
}
