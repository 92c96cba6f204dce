/*
 * Condition rules that a gesture condition evaluates. Each Rule subclass compares one value from
 * the context's mc object against a threshold set in the inspector and returns the outcome from
 * resolve. The values are step, terrain edge distance, terrain distance, ground distance, step
 * position, speed and animator state. Every comparison is strict, so a value equal to the
 * threshold fails both the Less and the More variant. TerrainCheck instead scans along steps for a
 * terrain macro and records in offsetToDestinationStep how far away it matched.
 */
using AdvancedInspector;
using Beldera.Terrain;
using System;
using System.Collections;
using UnityEngine;

namespace Gesturator
{
    [AdvancedInspector(true, true)]
    public abstract class Rule
    {
        /// <summary>
        /// Runtime-only value, shown read-only in the inspector. resolve does not set it here.
        /// </summary>
        [NonSerialized]
        [ReadOnly]
        public bool lastResult;
        /// <summary>
        /// Not serialized and hidden. TerrainCheck.resolve writes it on every evaluation.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public int offsetToDestinationStep;

        /// <summary>
        /// The owning condition, assigned through setParet after construction.
        /// </summary>
        protected GestureCondition parent;

        public abstract bool resolve(GesturatorRoot context, CheckPosition checkPosition);

        protected Rule()
        {

        }

        /// <summary>
        /// Default label. The rules below override ToString instead.
        /// </summary>
        public virtual string text()
        {
            return "rule";
        }

        public void setParet(GestureCondition parent)
        {
            this.parent = parent;
        }
    }

    [Serializable]
    public class StepIs : Rule
    {
        public int step;

        public StepIs()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            // Exact integer match against the corrected step, not the raw one.
            return context.mc.stepCorrected == step;
        }

        public override string ToString()
        {
            return "step = " + step;
        }
    }


    /// <summary>
    /// distanceEdge is a separate field from distance on the context's terrain, so the Edge rules
    /// and the plain distance rules test different values.
    /// </summary>
    [Serializable]
    public class DistanceEdgeLess : Rule
    {
        public float distanceEdge;

        public DistanceEdgeLess()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.terrain.distanceEdge < distanceEdge;
        }

        public override string ToString()
        {
            return "distanceEdge < " + distanceEdge;
        }
    }

    [Serializable]
    public class DistanceEdgeMore : Rule
    {
        public float distanceEdge;

        public DistanceEdgeMore()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.terrain.distanceEdge > distanceEdge;
        }

        public override string ToString()
        {
            return "distanceEdge > " + distanceEdge;
        }
    }

    [Serializable]
    public class DistanceMore : Rule
    {
        public float distance;

        public DistanceMore()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.terrain.distance > distance;
        }

        public override string ToString()
        {
            return "distance > " + distance;
        }
    }

    [Serializable]
    public class DistanceLess : Rule
    {
        public float distance;

        public DistanceLess()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.terrain.distance < distance;
        }

        public override string ToString()
        {
            return "distance < " + distance;
        }
    }

    /// <summary>
    /// Compares mc.distanceToGround, not a terrain field.
    /// </summary>
    [Serializable]
    public class GroundLess : Rule
    {
        public float ground;

        public GroundLess()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.distanceToGround < ground;
        }

        public override string ToString()
        {
            return "ground < " + ground;
        }
    }

    /// <summary>
    /// stepPosition is a float, unlike the integer step that StepIs matches.
    /// </summary>
    [Serializable]
    public class StepPositionLess : Rule
    {
        public float stepPosition;

        public StepPositionLess()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.stepPosition < stepPosition;
        }

        public override string ToString()
        {
            return "stepPosition < " + stepPosition;
        }
    }


    [Serializable]
    public class StepPositionMore : Rule
    {
        public float stepPosition;

        public StepPositionMore()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.stepPosition > stepPosition;
        }

        public override string ToString()
        {
            return "stepPosition > " + stepPosition;
        }
    }


    [Serializable]
    public class GroundMore : Rule
    {
        public float ground;

        public GroundMore()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.distanceToGround > ground;
        }

        public override string ToString()
        {
            return "ground > " + ground;
        }
    }

    /// <summary>
    /// With speedLessThan at 0, a speed of exactly 0 fails.
    /// </summary>
    [Serializable]
    public class SpeedLessThan : Rule
    {
        public float speedLessThan;

        public SpeedLessThan()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.speed < speedLessThan;
        }

        public override string ToString()
        {
            return "speed < " + speedLessThan;
        }
    }

    [Serializable]
    public class SpeedMoreThan : Rule
    {
        public float speedMoreThan;

        public SpeedMoreThan()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.speed > speedMoreThan;
        }

        public override string ToString()
        {
            return "speed > " + speedMoreThan;
        }
    }

    [Serializable]
    public class StateIs : Rule
    {
        /// <summary>
        /// resolve compares only this hash, and it must match the hash the animator reports in
        /// actualState.
        /// </summary>
        [ReadOnly]
        public int stateHash;
        string _state;

        [Restrict("getStates")]
        [Inspect]
        public string state {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                // Setting the name recomputes the hash, which keeps the two in step. Writing
                // stateHash directly would leave them apart.
                stateHash = Animator.StringToHash(value);
            }
        }

        public StateIs()
        {
        }

        /// <summary>
        /// Supplies the choices for the Restrict attribute on state.
        /// </summary>
        public IList getStates()
        {
            return AnimatorStateSniffer.Instance.stateNames;
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.actualState == stateHash;
        }

        public override string ToString()
        {
            return "stateHash = " + stateHash;
        }
    }

    /// <summary>
    /// Reuses the name and hash of StateIs and only inverts the comparison.
    /// </summary>
    public class StateIsNot : StateIs
    {
        public StateIsNot()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.actualState != stateHash;
        }

        public override string ToString()
        {
            return "stateHash != " + stateHash;
        }
    }

    [Serializable]
    [Background(1, 0, 0, 0)]
    public class TerrainCheck : Rule
    {
        [Restrict("terrains")]
        [Expandable(Expandable = false)]
        [SerializeField]
        public TerrainMacro terrain;
        /// <summary>
        /// Signed value: its sign gives the scan direction along steps and its size gives how many
        /// further steps are checked.
        /// </summary>
        public int maxTerrainDistace;
        public bool heightByPlayer;
        public TrueFalse okIf;

        public TerrainCheck()
        {
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            // With no terrain manager or no terrain selected there is nothing to test, so the rule
            // fails whatever okIf says.
            if (context.tm == null || terrain == null) return false;

            // With heightByPlayer the height comes from the check position. Otherwise the terrain
            // manager gives a reference height for the macro's parsed terrain.
            int height = heightByPlayer ? checkPosition.height : context.tm.refHeight(terrain.parsedTerrain);
            int dir = maxTerrainDistace < 0 ? -1 : 1;
            // For example, maxTerrainDistace = -2 gives dir -1 and i = 0, 1, 2, testing the check
            // step, then one and two steps against context.direction. A value of 0 tests only the
            // check step.
            for (int i = 0; i <= dir * maxTerrainDistace; i++)
            {
                if (context.tm.testTerrain(checkPosition.step + dir * i * context.direction,
                    height, terrain.parsedTerrain, context.direction, heightByPlayer))
                {
                    // The first match wins, so the offset is the distance to the nearest matching
                    // step.
                    offsetToDestinationStep = i;
                    return okIf == TrueFalse.equal;
                }
            }

            // Reached only when no step in range matched, so notEqual passes exactly when the
            // terrain is absent, with no offset.
            offsetToDestinationStep = 0;
            return okIf == TrueFalse.notEqual;
        }

        /// <summary>
        /// Supplies the choices for the Restrict attribute on terrain.
        /// </summary>
        private TerrainMacro[] terrains()
        {
            return TerrainMacroManager.Instance.macros;
        }

        public override string ToString()
        {
            // Placeholder label while no terrain is chosen.
            if (terrain == null) { return "SELECT TERRAIN!"; }
            return "terrain " + okIf + " " + terrain.ToString();
        }
    }
}
