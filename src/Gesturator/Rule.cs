/*
 * Each Rule subclass tests one fact about the context at a check position.
 * GestureCondition.conditionResult sets the parent and then calls resolve. Most subclasses compare
 * one motion-control value strictly against a threshold. AutoTerrainCheck instead scans the
 * predicted terrain ahead for a pattern and reports how many steps away it was found. ToString
 * supplies the text used in condition descriptions.
 */
using System;
using AdvancedInspector;
using Beldera;
using Gesturator;
using UnityEngine.SceneManagement;
using Beldera.Terrain;

namespace Gesturator
{
  [System.Serializable]
  [Background(1f, 0.0f, 0.0f, 0.0f)]
  public class AutoTerrainCheck : Rule
  {
    public string terrain;
    [ReadOnly]
    public string fromTransition;
    [NonSerialized,Newtonsoft.Json.JsonIgnore]
    public bool purchased;
    private TerrainMacro macro;
    
    public AutoTerrainCheck()
    {
      
    }
    
    public AutoTerrainCheck(string terrain, string fromTransition)
    {
      this.terrain = terrain;
      this.fromTransition = fromTransition;
    }
    
    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      if (!purchased)
      {
        return false;
      }
      if (context.tm == null)
      {
        return false;
      }
      // Parsed once from terrain and cached; later changes to terrain do not rebuild it.
      if (macro == null)
      {
        macro = new TerrainMacro("", terrain);
        macro.generate();
      }
      var predictedTerrain = context.mc.terrain.predictedTerrain;

      var lastPredictedTerrain = 0;
      var direction = context.direction;
      // Tests offsets 0 to 10 in the travel direction, wrapping the step through normalizeStep. A
      // match at offset 3 stores 3, which conditionResult adds to stepAfterState.
      for (int testOffset = 0; testOffset <= 10; testOffset++)
      {
        int testStep = CollisionResolver.normalizeStep(checkPosition.step + testOffset * direction);
        if (context.tm.testTerrain( testStep, checkPosition.height,macro.parsedTerrain,direction,true,false))
        {
          offsetToDestinationStep = testOffset;
          return true;
        }
        // Fails where predicted ground rises above the check height.
        if (predictedTerrain[testStep] > checkPosition.height)
          return false;
        
        // After the first step, ground below the check height fails unless the previous step was
        // at that height. lastPredictedTerrain holds the previous step's height, starting at 0.
        if (predictedTerrain[testStep] < checkPosition.height && testOffset > 0 && lastPredictedTerrain != checkPosition.height)
        {
          return false;
        }

        lastPredictedTerrain = predictedTerrain[testStep];
        // Without autoRun on the parent condition, only offset 0 is tested. The parent must be an
        // AutoGestureCondition for this cast.
        if (testOffset == 0)
        {
          if (!((AutoGestureCondition) this.parent).autoRun)
          {
            return false;
          }
        }

      }
      return false;
    }
    
    public override string ToString()
    {
      return terrain;
    }
  }

  [System.Serializable]
  public class DistanceLessThan : Rule
  {
    public float distanceLessThan;

    public DistanceLessThan()
    {
    }

    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      return context.mc.terrain.distance < this.distanceLessThan;
    }

    public override string ToString()
    {
      return "distance < " + this.distanceLessThan;
    }
  }

  [System.Serializable]
  public class BackDistanceLessThan : Rule
  {
    public float distanceLessThan;

    public BackDistanceLessThan()
    {
    }

    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      return context.mc.terrain.distanceBack < this.distanceLessThan;
    }

    public override string ToString()
    {
      return "distanceBack < " + this.distanceLessThan;
    }
  }

  [System.Serializable]
  public class BackDistanceMoreThan : Rule
  {
    /// <summary>
    /// Despite its name, this field is the lower bound that distanceBack must exceed.
    /// </summary>
    public float distanceLessThan;

    public BackDistanceMoreThan()
    {
    }

    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      return context.mc.terrain.distanceBack > this.distanceLessThan;
    }

    public override string ToString()
    {
      return "distanceBack > " + this.distanceLessThan;
    }
  }

  [System.Serializable]
  public class DirectionIs : Rule
  {

    public MotionControl.Direction direction;

    public DirectionIs()
    {
    }

    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      return context.mc.direction == this.direction;
    }

    public override string ToString()
    {
      return "direction = " + this.direction;
    }
  }

  [System.Serializable]
  public class OtherIsAllowed : Rule
  {

    public int gesture;

    [NonSerialized]
    private Gesture targetGesture;

    public OtherIsAllowed()
    {
    }

    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      // The lookup is cached and repeated only when the gesture code has changed.
      if (targetGesture == null || targetGesture.gesture != gesture)
      {
        for (int i = 0; i < GesturatorRoot.gestures.Length; i++)
        {
          if (GesturatorRoot.gestures[i].gesture == gesture)
          {
            targetGesture = GesturatorRoot.gestures[i];
            break;
          }
        }
      }

      // Reads the other gesture's last stored isAllowed, so the result depends on whether that
      // gesture was resolved earlier in the same pass.
      return targetGesture.isAllowed;
    }

    public override string ToString()
    {
      return "gest" + gesture + " is allowed";
    }
  }

  [System.Serializable]
  public class DistanceMoreThan : Rule
  {
    public float distanceMoreThan;

    public DistanceMoreThan()
    {
    }

    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      return context.mc.terrain.distance > this.distanceMoreThan;
    }

    public override string ToString()
    {
      return "distance > " + this.distanceMoreThan;
    }
  }

  [System.Serializable]
  public class RealSpeedLessThan : Rule
  {
    public float speedLessThan;

    public RealSpeedLessThan()
    {
    }

    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      return context.mc.realSpeedSmoothed < this.speedLessThan;
    }

    public override string ToString()
    {
      return "realSpeed < " + this.speedLessThan;
    }
  }

  [System.Serializable]
  public class RealSpeedMoreThan : Rule
  {
    public float speedMoreThan;

    public RealSpeedMoreThan()
    {
    }

    public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
    {
      return context.mc.realSpeedSmoothed > this.speedMoreThan;
    }

    public override string ToString()
    {
      return "realSpeed > " + this.speedMoreThan;
    }
  }
}
