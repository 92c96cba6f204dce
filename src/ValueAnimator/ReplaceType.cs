namespace ValueAnimator{
    /// <summary>
    /// Names from the older replace policy, passed where the normalised action time now stands:
    /// both fire the action at the end.
    /// </summary>
    public static class ReplaceType {
        public const float TheEnd = 1f, Decline = 1f;
    }
}
