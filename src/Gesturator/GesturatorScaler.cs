/*
 * Scales this object to a size stored in DataStore under the size key, copies that size into the
 * static Scale, and raises OnGesturatorScaleChange whenever a read returns a different size.
 * OnEnable subscribes UpdateScale to changes of that key. Awake reads the size and stores 1.2 if
 * it is zero. Update re-reads the size only while liveUpdate is set; otherwise it disables the
 * component after its first run.
 */
using System;
using Beldera;
using SyleMex;
using UnityEngine;

namespace Gesturator
{
  public class GesturatorScaler : MonoBehaviour {
    public const string GesutatorSizeKey = "gesturatorSize";
    public bool liveUpdate;
    public Transform tr;
    public float size;
    
    private static float scale = 1.2f;
    
    private UpdateAction action;
    
    public static event Action OnGesturatorScaleChange;

    public static float Scale
    {
      get { return scale; }
    }

    public void Awake()
    {
      tr = transform;
      UpdateScale();

      if( Mathf.Approximately(size, 0))
      {
        SetSize(1.2f);
      }
    }

    public void OnEnable()
    {
      tr = transform;
      // Removing the previous subscription first means repeated enable cycles leave only one
      // listener on the key.
      DataStore.RemoveListenerUpdated(action);
      action = DataStore.AddListenerUpdated(UpdateScale, new []{GesutatorSizeKey, });
    }

    public void OnDestroy()
    {
      DataStore.RemoveListenerUpdated(action);
    }

    public void Update()
    {
      if (liveUpdate)
       UpdateScale();
      else
       enabled = false;
    }

    public void UpdateScale()
    {
      var previousSize = size;
      size = DataStore.Instance.GetFloat(GesutatorSizeKey);
      scale = size;
      transform.localScale = new Vector3(size,size,1);
      if (!Mathf.Approximately(size, previousSize))
        OnOnGesturatorScaleChange();
    }

    public void SetSize(float size)
    {
      if (Mathf.Approximately(size, 0f))
        size = 1;
      
      scale = size;
      DataStore.Instance.SetFloat(GesutatorSizeKey, size);
      UpdateScale();
    }

    private static void OnOnGesturatorScaleChange()
    {
      var handler = OnGesturatorScaleChange;
      if (handler != null) handler();
    }
  }
}
