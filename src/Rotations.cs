/// <summary>
/// Quarter-turn rotations; r0 to r270 hold 0 to 3, not degrees.
/// </summary>
public enum Rotations {r0,r90,r180,r270}
