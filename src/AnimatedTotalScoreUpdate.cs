/*
 * Counts a number up to a parsed target in fixed steps on a repeating invoke. Each tick shows the
 * stored total score followed by the count, the level that their sum falls in, and the next level.
 * It also fills a bar by how far the sum lies between those two levels' score limits. The total
 * score is read from the local user's TOTAL_SCORE statistic on enable and on each timed setText.
 */
using Beldera.Gameserver;
using Beldera.Tetrun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedTotalScoreUpdate : TextEffect
{
    public TMP_Text text;
    public TMP_Text level;
    public TMP_Text nextLevel;
    public RectTransform slider;
    public string prefix;
    public string postfix;

    /// <summary>
    /// Time of gradual update of count.
    /// </summary>
    public float time = 1.0f;

    /// <summary>
    /// Refresh time.
    /// </summary>
    public float stepTime = 0.03f;

    private int current;
    private int target;
    private int step;
    private int totalScore;

    public void Start()
    {
        if (text == null)
        {
            text = GetComponent<TMP_Text>();
        }
    }

    public void OnEnable()
    {
        // On enable, the count restarts from 0 and is drawn once straight away.
        current = 0;

        totalScore = GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE");
        UpdateCount();
    }

    public override void setText(string data)
    {
        setText(data, time);
    }

    public override void setText(string data, float time)
    {
        // With zero time the count resets to 0 and is redrawn; data is ignored in this case.
        if (Mathf.Approximately(0.0f, time))
        {
            current = 0;
            UpdateCount();
            return;
        }

        totalScore = GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE");
        // A new text ends a count still running.
        CancelInvoke("UpdateCount");

        if (int.TryParse(data, out target))
        {
            // Example: target 100 from 0 over 1 s at 0.03 s ticks gives 33.3 ticks, so step 3; a
            // drop or small gap still gets step 1.
            step = Mathf.Max(1, (int) ((target - current)/(time/stepTime)));

            InvokeRepeating("UpdateCount", 0, stepTime);
        }
        else
        {
            text.SetText(data);
        }
    }

    private void UpdateCount()
    {
        current += step;

        // Overshoot is clamped, e.g. 99 + 3 gives 100, and the repeating call stops.
        if (current >= target)
        {
            current = target;
            CancelInvoke("UpdateCount");
        }

        int currentLevel = Info.CalculateLevel(totalScore + current);
        int nextLevelNumber = currentLevel + 1;

        int currentLimit = Info.GetLevelScoreLimit(currentLevel);
        int nextLimit = Info.GetLevelScoreLimit(nextLevelNumber);

        // Example: sum 150 between limits 100 and 200 gives 0.5, which becomes the bar's right
        // anchor.
        float v = ((float)(totalScore + current) - currentLimit) / (nextLimit - currentLimit);
        slider.anchorMax = new Vector2(v, 1.0f);

        text.text = totalScore + prefix + current + postfix;
        
        level.text = currentLevel.ToString();
        nextLevel.text = nextLevelNumber.ToString();
    }
}
