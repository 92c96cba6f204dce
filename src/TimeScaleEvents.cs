/*
 * Declares the two time-scale event types; TimeScaleStart.Default returns one shared instance and
 * overwrites its duration and endTime on each call.
 */
using Beldera;
using UnityEngine;

public class TimeScaleStart : BelderaEvent<TimeScaleStart>
{
    static private TimeScaleStart _default = new TimeScaleStart();
    static public TimeScaleStart Default(float duration, float time)
    {
        _default.duration = duration;
        _default.endTime = time;
        return _default;
    }

    public float duration;
    public float endTime;
}

public class TimeScaleEnd : BelderaEvent<TimeScaleEnd>
{
}
