namespace ValueAnimator{
    /// <summary>
    /// RealTime steps with unscaled time, GameTime with Time.timeScale applied.
    /// </summary>
    public enum TimeType {RealTime, GameTime}
}
