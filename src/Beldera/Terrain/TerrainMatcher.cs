/*
 * Reads pattern strings that use two characters per condition and tests them against the predicted
 * terrain heights from the scanner. parseTerrain is static and builds the conditions. testTerrain
 * reads one of the scanner's predicted height arrays, wrapping every index through
 * CollisionResolver.normalizeStep. It takes its height reference either as an absolute value or
 * from one condition's cell, whose position is found with mc.direction.
 */
using System;
using UnityEngine;

namespace Beldera.Terrain
{
    public class TerrainMatcher
    {
        private PredictionCircleTerrainScanner ts;
        private CollisionResolver col;
        private MotionControl mc;

        public TerrainMatcher(PredictionCircleTerrainScanner ts, CollisionResolver col, MotionControl mc)
        {
            this.ts = ts;
            this.col = col;
            this.mc = mc;
        }

        /// <summary>
        /// Returns the index of the first Equals condition, or 0 for null input or when there is
        /// none; for example, "&gt;0=1" gives 1.
        /// </summary>
        public int refHeight(TerrainCondition[] condition)
        {
            if (condition == null)
                return 0;
            for (var i = 0; i < condition.Length; i++)
            {
                if (condition[i].mode == ConditionMode.Equals)
                    return i;
            }

            return 0;
        }

        public static TerrainCondition[] parseTerrain(string terrain)
        {
            if (terrain == null || terrain.Length < 2)
                return null;
            // A trailing odd character is dropped, so "=1>" yields one condition.
            var terrainCondition = new TerrainCondition[terrain.Length / 2];
            for (var i = 0; i < terrainCondition.Length * 2; i++)
            {
                if (i % 2 == 0)
                {
                    // Any symbol other than '=', '>' or '<' becomes NotEqual, so "!2" means not
                    // equal to 2.
                    terrainCondition[i / 2].mode = terrain[i] == '=' ? ConditionMode.Equals :
                        terrain[i] == '>' ? ConditionMode.Greater :
                        terrain[i] == '<' ? ConditionMode.Less :
                        ConditionMode.NotEqual;
                }
                else
                {
                    // Converts the digit character to its value, so '3' gives 3.
                    terrainCondition[i / 2].treshold = terrain[i] - '0';
                }
            }

            return terrainCondition;
        }

        public bool testTerrain(int start, int heightReference, TerrainCondition[] condition, int direction,
            bool absoluteReference = false, bool terrainWhenStateStart = false)
        {
            var terraintToCheck = terrainWhenStateStart ? ts.predictedTerrainOnStateStart : ts.predictedTerrain;
            // In relative mode the reference is the height at the heightReference cell minus that
            // condition's threshold, so that cell measures exactly its threshold; a height of 5
            // and a threshold of 2 give a reference of 3.
            var refHeight = absoluteReference ? /*absolute terrain height by convention when true*/
                heightReference
                /*relative terrain height to start[step], when false*/
                : terraintToCheck[CollisionResolver.normalizeStep(start + (int) mc.direction * heightReference)] -
                  condition[heightReference].treshold;

            for (int i = 0; i < condition.Length; i++)
            {
                // The cells are stepped with the direction argument, while the reference cell used
                // mc.direction. The first condition that fails returns false; for example, a
                // relative height of 2 passes Greater 1 but fails Less 2.
                var tH = terraintToCheck[CollisionResolver.normalizeStep(start + direction * i)] - refHeight;
                if (condition[i].mode == ConditionMode.Equals && tH != condition[i].treshold)
                    return false;
                if (condition[i].mode == ConditionMode.Greater && tH <= condition[i].treshold)
                    return false;
                if (condition[i].mode == ConditionMode.Less && tH >= condition[i].treshold)
                    return false;
                if (condition[i].mode == ConditionMode.NotEqual && tH == condition[i].treshold)
                    return false;
            }

            return true;
        }
    }


    [System.Serializable]
    public struct TerrainCondition
    {
        public ConditionMode mode;
        public int treshold;

        public override string ToString()
        {
            return mode.ToString() + " " + treshold;
        }
    }
}
