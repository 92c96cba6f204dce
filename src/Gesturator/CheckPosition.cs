namespace Gesturator
{
  /// <summary>
  /// A place where a gesture's conditions are tested: the animator state, the column and the height
  /// in blocks. Gesture.resolveIfAllowed compares them by reference, so one object may stand twice.
  /// </summary>
  public class CheckPosition
  {
    public int stateHash;
    public int step;
    public int height;
  }
}
