using System;

namespace Gesturator
{
  /// <summary>
  /// The condition of one animator transition "A -> B" that a trick brings: its single rule is the
  /// AutoTerrainCheck, which holds the transition and the terrain the trick needs.
  /// </summary>
  [Serializable]
  public class AutoGestureCondition : GestureCondition
  {
    public AutoTerrainCheck terrainCheck
    {
      get { return rules != null && rules.Length > 0 ? rules[0] as AutoTerrainCheck : null; }
    }
  }
}
