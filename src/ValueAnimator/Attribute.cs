namespace ValueAnimator{
    /// <summary>
    /// The property an AnimationValue animates; None builds no value.
    /// </summary>
    public enum Attribute {None, LocalPostion, Position, Scale, Size, Anchors, GroupOpacity, SvgColor, TMPColor, GraphicColor, TMPFontSize}
}
