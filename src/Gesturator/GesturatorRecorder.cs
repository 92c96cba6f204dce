using System.Collections.Generic;

namespace Gesturator
{
  /// <summary>
  /// One gesture handed to the runner, at its time since the recording started.
  /// </summary>
  [System.Serializable]
  public class Record
  {
    public float time;
    public int gesture;

    public Record()
    {
    }

    public Record(float time, int gesture)
    {
      this.time = time;
      this.gesture = gesture;
    }
  }

  /// <summary>
  /// Collects the gestures of a run while GlobalReplay records, for GestureReplay to force again.
  /// </summary>
  public static class GesturatorRecorder
  {
    private static List<Record> records;

    public static void start()
    {
      records = new List<Record>();
    }

    public static void add(int gesture)
    {
      if (records != null && GlobalReplay.Exists && GlobalReplay.Instance.state == GlobalReplay.State.Recording)
      {
        records.Add(new Record(GlobalReplay.time, gesture));
      }
    }

    public static Record[] get()
    {
      return records == null ? new Record[0] : records.ToArray();
    }
  }
}
