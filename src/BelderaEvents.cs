/*
 * Declares the game's event types, each passing itself as the type argument of the shared generic
 * event base, so every event is its own distinct type. Most carry no data. Newgesture holds a
 * gesture number, and the two player transition events hold a hash. Each of those three has a
 * parameterless constructor beside the one that sets the field.
 */
using UnityEngine;

public class Restart:BelderaEvent<Restart>{}
public class EndGame:BelderaEvent<EndGame> { }
public class PauseStart:BelderaEvent<PauseStart> { }
public class PauseEnd:BelderaEvent<PauseEnd> { }
public class Resurrect:BelderaEvent<Resurrect> { }
public class Exit:BelderaEvent<Exit> { }
public class TerrainChanged:BelderaEvent<TerrainChanged> {}
public class PlayerPosChanged:BelderaEvent<PlayerPosChanged> {}
public class ScoreUpdated : BelderaEvent<ScoreUpdated> { }
public class StartRecording : BelderaEvent<StartRecording> { }
public class EndRecording : BelderaEvent<EndRecording> { }
public class StartReplay : BelderaEvent<StartReplay> { }
public class EndReplay : BelderaEvent<EndReplay> { }
public class Newgesture : BelderaEvent<Newgesture> { public int gesture; public Newgesture() { } public Newgesture(int gesture) { this.gesture = gesture; } }
public class PlayerStartTransition : BelderaEvent<PlayerStartTransition> { public int hash; public PlayerStartTransition() { } public PlayerStartTransition(int hash) { this.hash = hash; } }
public class PlayerStateChange : BelderaEvent<PlayerStateChange> { public int hash; public PlayerStateChange() { } public PlayerStateChange(int hash) { this.hash = hash; } }
