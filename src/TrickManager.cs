using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Beldera.JSONBase;

/// <summary>
/// Scores the runner's tricks: entering the animator state of a trick (TrickInfo.stateName) adds score,
/// times the combo of tricks done within comboTime of each other, and tells TrickDone and ScoreAdded. A
/// countable trick done again in a row is named "2x name", "3x name"... Shows each trick on a label, and the
/// run's score, floor and time in the HUD texts whenever the score, the runner's column or the terrain ahead changes (also while
/// the tutorial keeps the scoring off).
/// </summary>
public class TrickManager : MonoBehaviour
{
    public int trickScore = 200;
    public float comboTime = 3f;
    public int comboCount;
    public TrickLabelManager labels;
    public TMP_Text scoreText, floorText, timeText;

    readonly Dictionary<int, TrickInfo> byState = new Dictionary<int, TrickInfo>();
    TrickInfo last;
    int repeat;
    float lastTime = float.MinValue;

    void Awake()
    {
        foreach (TrickInfo trick in JSONBaseManager.getDatabase<TrickInfo>().data.Values)
        {
            if (!string.IsNullOrEmpty(trick.stateName))
                byState[Animator.StringToHash(trick.stateName)] = trick;
        }
        LevelOperations.Instance.subscribe<PlayerStateChange>(stateChanged, gameObject);
        LevelOperations.Instance.subscribe<ScoreUpdated>(showStats);
        LevelOperations.Instance.subscribe<PlayerPosChanged>(showStats);
        LevelOperations.Instance.subscribe<MaxFloorIncreased>(showStats);
        LevelOperations.Instance.subscribe<TerrainChanged>(showStats);
        showStats();
    }

    void stateChanged(PlayerStateChange e)
    {
        TrickInfo trick;
        if (!enabled || !byState.TryGetValue(e.hash, out trick))
            return;
        float now = Time.timeSinceLevelLoad;
        comboCount = now - lastTime <= comboTime ? comboCount + 1 : 1;
        repeat = trick == last && trick.multiCountable ? repeat + 1 : 1;
        last = trick;
        lastTime = now;
        LevelStats stats = LevelStats.Instance;
        stats.BestCombo = comboCount;
        int points = trickScore * comboCount;
        string name = repeat > 1 ? repeat + "x " + trick.name : trick.name;
        stats.AddScore(points);
        LevelOperations.Instance.call(new TrickDone(trick));
        LevelOperations.Instance.call(new ScoreAdded(name, points, comboCount));
        if (labels != null)
        {
            TrickLabel label = labels.get();
            label.trick.text = name;
            label.score.text = "+" + points;
            label.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (Time.timeSinceLevelLoad - lastTime > comboTime)
            comboCount = 0;
    }

    void showStats()
    {
        LevelStats stats = LevelStats.Instance;
        if (scoreText != null)
            scoreText.text = stats.GetTotal().ToString();
        if (floorText != null)
            floorText.text = stats.maxfloor.ToString();
        if (timeText != null)
            timeText.text = Mathf.FloorToInt(stats.time / 60) + ":" + (Mathf.FloorToInt(stats.time) % 60).ToString("00");
    }
}
