/// <summary>
/// Beat sync choices: none, half beat, any beat or a specific beat.
/// </summary>
public enum SyncType {no,halfBeat,anyBeat,specificBeat}
