namespace ValueAnimator{
    /// <summary>
    /// Maps normalised time (0 to 1) to progress.
    /// </summary>
    public interface IAnimatorCurve {
        float process(float time);
    }
}
