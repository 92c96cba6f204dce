namespace ValueAnimator{
    /// <summary>
    /// The curves a ValAnimation can choose; Custom uses its own AnimationCurve.
    /// </summary>
    public enum AnimatorCurveList {Linear, EaseIn, EaseOut, EaseInOut, Custom, SmoothestEaseInOut}
}
