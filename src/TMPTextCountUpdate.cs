using UnityEngine;

using TMPro;
using System;

/// <summary>
/// Counts a TMP text up to a parsed integer in steps on a repeating invoke, optionally formatted as
/// a duration. Text that is not an integer is shown as is, and zero time jumps straight to the
/// value.
/// </summary>
public class TMPTextCountUpdate : TextEffect{

    public TMP_Text text;
	
	/// <summary>
	/// Time of gradual update of count.
	/// </summary>
	public float time = 1.0f;
	
	/// <summary>
	/// Refresh time.
	/// </summary>
	public float stepTime = 0.03f;

	int current;
	int target;
	int step;

    public bool showAsTime;
    public bool useTranslations;

    public void Start() {
        Init();
    }

    public override void setText(string data)
	{
		setText(data, time);
	}

    private void Init() {
        if (text == null) {
            text = GetComponent<TMP_Text>();
        }
    }

	public override void setText(string data, float time)
	{
        Init();
        // A new text ends a count still running.
        CancelInvoke("UpdateCount");

		if ( int.TryParse(data, out target) ) {
			if (Mathf.Approximately(time, 0)) {
                text.text = showAsTime ? ParseTime(target) : data;
				current = target;
				return;
			}

			// Example: 0 to 100 over 1 s at 0.03 s gives step 3. When target is below current,
			// step becomes 1 and the first tick jumps to target.
			step = Mathf.Max(1, (int)((target - current) / (time / stepTime)));

			InvokeRepeating("UpdateCount", 0, stepTime);
		}
		else
		{
			text.SetText(data);
		}
	}

	void UpdateCount()
	{
		current += step;

		// Overshoot is clamped to target and the repeating call stops.
		if (current >= target)
		{
			current = target;
			CancelInvoke("UpdateCount");
		}

        text.text = showAsTime ? ParseTime(current) : current.ToString();
	}

    public static string ParseTime(int time)
    {
        TimeSpan timeSpan = new TimeSpan(0, 0, time);

        // Example: 75 gives "1:15"; 3725 gives "1:02:05".
        if (timeSpan.TotalMinutes < 60) {
            return string.Format("{0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        }

        return string.Format("{0}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
    }

}
