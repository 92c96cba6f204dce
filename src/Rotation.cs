/// <summary>
/// Rotation steps No through Three, numbered 0 to 3.
/// </summary>
public enum Rotation {No,One,Two,Three}
