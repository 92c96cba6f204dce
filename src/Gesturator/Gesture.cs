/*
 * A gesture record from the JSON database, holding its code, unlock level, optional in-app unlock
 * and an ordered list of conditions that switch it on or off. Availability is resolved lazily and
 * cached: the gesture must be unlocked and, for codes above 9, have at least one usable trick.
 * resolveIfAllowed then tests the conditions against the context's check positions. It writes
 * isAllowed and copies the step, auto-run, destination state and alias of the condition that
 * allowed the gesture. GestureTrickMapper fills the trick list.
 */
using System.Collections.Generic;
using AdvancedInspector;
using Beldera;
using Levels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Beldera.Terrain;
using System;
using PridaVia;
using Beldera.InApp;
using Newtonsoft.Json;
using JSONBase = Beldera.JSONBase;

namespace Gesturator
{
  [Serializable]
  public class Gesture: JSONBase.Storable, IEquatable<int>, IEquatable<Gesture> 
  {
    /// <summary>
    /// Shared by all gestures and only appended to, so entries from every deep-logged resolve pile
    /// up until the list is cleared elsewhere.
    /// </summary>
    public static List<string> deepLogHistory = new List<string>();
    
    public enum Availability
    {
      Unresolved = 0,
      False,
      True,
    }
    
    public bool singleResolvePoint;
    private GesturatorRoot context;
    public int gesture;
    public bool defaultAllowed;
    public int levelToUnlock;
    public string unlockedByInApp;
    [UnityEngine.SerializeField, Collection(AlwaysExpanded = true), CreateDerived(true)]
    public GestureCondition[] conditions;

    [NonSerialized, ReadOnly]
    public int allowedByCheckPosition;
    [NonSerialized, ReadOnly]
    public int stepAfterState;
    [NonSerialized, ReadOnly]
    public bool autoRun;
    [NonSerialized, ReadOnly]
    public int destinationState;
    [NonSerialized, ReadOnly]
    public int alias;

    public bool isAllowed;
    [NonSerialized, HideInInspector]
    public GestureCondition allowedByCondition;
    [NonSerialized, HideInInspector]
    private Availability _availability = Availability.Unresolved;
    [NonSerialized]
    private List<JSONBase.TrickInfo> _tricks;

    [Inspect, JsonIgnore]
    public Availability availability
    {
      get
      {
        if (_availability == Availability.Unresolved)
        {
          resolveAvailability();
        }

        return _availability;
      }
    }

    [Inspect, ReadOnly(true), JsonIgnore]
    public List<JSONBase.TrickInfo> tricks
    {
      get
      {
        if (_tricks == null)
        {
          GestureTrickMapper.MapTricksToGestures();
        }

        return _tricks;
      }

      set { _tricks = value; }
    }

    public bool hasTricks()
    {
      return _tricks != null;
    }

    /// <summary>
    /// Locked only if all three hold: the player level is below levelToUnlock; there is no in-app
    /// id, or in play mode that id is not purchased; and neither the unlock-all nor the premium
    /// item is owned. Outside play mode, a gesture that names an in-app id therefore counts as
    /// unlocked.
    /// </summary>
    public bool resolveLocked()
    {
      return Beldera.Tetrun.Info.GetLevel() < levelToUnlock && (unlockedByInApp == String.Empty || 
                                                        (Application.isPlaying && !IAPStoreManager.Instance.IsPurchased(unlockedByInApp))) &&
                                                        !IAPStoreManager.Instance.IsPurchased(Beldera.Tetrun.Info.UNLOCK_ALL_GESTURES_ID) &&
                                                        !IAPStoreManager.Instance.IsPurchased(Beldera.Tetrun.Info.UNLOCK_PREMIUM);
    }
    
    public bool unlockedWithInApp() {
      return (unlockedByInApp != String.Empty && IAPStoreManager.Instance.IsPurchased(unlockedByInApp) ||
              IAPStoreManager.Instance.IsPurchased(Beldera.Tetrun.Info.UNLOCK_ALL_GESTURES_ID) ||
              IAPStoreManager.Instance.IsPurchased(Beldera.Tetrun.Info.UNLOCK_PREMIUM));
    }

    /// <summary>
    /// For codes above 9, unlocking is not enough: each default-allowed trick counts 1 and every
    /// other trick adds its userData. Two tricks with userData 0 and no default give 0, so the
    /// gesture is unavailable. defaultAllowed makes it available in every case.
    /// </summary>
    public void resolveAvailability()
    {
      var avail = !resolveLocked();
      if (avail && gesture > 9)
      {
        var availableTricks = 0;
        for (int i = 0; i < tricks.Count; i++)
        {
          if (tricks[i].defaultAllowed)
          {
            availableTricks++;
          }
          else
          {
            availableTricks += tricks[i].userData;
          }
        }

        avail = availableTricks > 0;
      }
      _availability = (avail || defaultAllowed) ? Availability.True : Availability.False;
    }

    /// <summary>
    /// Unavailable gestures are always disallowed. Without a context, motion control or level, the
    /// conditions are skipped and the gesture is allowed.
    /// </summary>
    public void resolveIfAllowed(bool deepLog = false)
    {
      if (availability == Availability.False)
      {
        isAllowed = false;
        return;
      }

      if (context == null || context.mc == null)
      {
        isAllowed = true;
        return;
      }
      
      if (!Level.Exists)
      {
        isAllowed = true;
        return;
      }

      bool allowed = defaultAllowed;
      GestureCondition allowedByCond = null;
      CheckPosition cp = null;

      if (deepLog)
      {
        deepLogHistory.Add("START OF DEEPLOG *************************** \n gesture: "+ gesture);
      }
      for (int i = 0; i < context.checkPositions.Length; i++)
      {
        if (deepLog)
        {
          deepLogHistory.Add("Start position " + i);
        }

        // Only the first check position is evaluated once the gesture is already allowed or
        // singleResolvePoint is set; later positions can only turn a disallowed gesture on.
        if ((allowed | singleResolvePoint) && i > 0)
        {
          break;
        }
        // Consecutive identical check positions are evaluated once.
        if (cp != context.checkPositions[i])
        {
          for (int j = 0; conditions != null && j < conditions.Length; j++)
          {
            // Conditions run in array order, and only those whose result would change the current
            // value are tested. With default false, an allowing condition that passes sets true,
            // and a later removing condition that passes sets false again.
            if (conditions[j].result != allowed)
            {
              if (conditions[j]._fromState == context.checkPositions[i].stateHash || conditions[j]._fromState == 0)
              {
                bool result = conditions[j].conditionResult(context, context.checkPositions[i]);
                if (deepLog)
                {
                  deepLogHistory.Add(j + " cond " + conditions[j].ToString() + " = " + result);
                }
                
                if (result)
                {
                  allowed = conditions[j].result;
                  if (allowed)
                  {
                    stepAfterState = conditions[j].stepAfterStateWithOffset;
                    autoRun = conditions[j].autoRun;
                    destinationState = conditions[j]._toState;
                    alias = conditions[j].alias;
                    allowedByCond = conditions[j];
                    allowedByCondition = allowedByCond;
                  }

                }

                // Records the position of the last condition tested, whether or not it passed.
                allowedByCheckPosition = i;
              }
            }
          }
        }

        cp = context.checkPositions[i];
        allowedByCondition = allowedByCond;
      }

      if (deepLog)
      {
        deepLogHistory.Add("result: " + allowed);
      }
      isAllowed = allowed;
    }

    public void setContext(GesturatorRoot setup)
    {
      context = setup;
    }
    
    public Gesture(GesturatorRoot context)
    {
      this.context = context;
    }
    public Gesture(int gesture)
    {
      this.gesture = gesture;
    }

    public Gesture()
    {
    }

    public override string ToString()
    {
      return isAllowed ? gesture + " :: ACTIVE" : gesture + " :: DISABLED";
    }

    public bool Equals(int other)
    {
      return gesture == other;
    }

    public bool Equals(Gesture other)
    {
      return gesture == other.gesture;
    }

    /// <summary>
    /// Linear scan over the database values; returns the first gesture with this code, or null.
    /// </summary>
    public static Gesture GetByCode(int gesture)
    {
      Dictionary<int, Gesture> db = JSONBase.JSONBaseManager.getDatabase<Gesture>().data;
      foreach (KeyValuePair<int, Gesture> entry in db)
      {
        if (entry.Value.gesture == gesture)
        {
          return entry.Value;
        }
      }

      return null;
    }

    public static String getDeepLog()
    {
      return string.Join("\n", deepLogHistory.ToArray());
    }
  }
}
