/*
 * Holds named terrain pattern strings and a manager component that exposes them as an array. Each
 * macro turns its pattern into TerrainCondition entries through TerrainMatcher.parseTerrain and
 * keeps the result in a cache that is not serialized. Reading parsedTerrain fills the cache on
 * first use, and generate() always parses again.
 */
using System;
using AdvancedInspector;
using UnityEngine;

namespace Beldera.Terrain
{
    [System.Serializable]
    public class TerrainMacro
    {
        public string name;
        public string terrain;

        /// <summary>
        /// Null means the pattern has not been parsed yet or could not be parsed, since
        /// parseTerrain returns null for a null pattern or one shorter than two characters.
        /// </summary>
        [NonSerialized] private TerrainCondition[] _parsedTerrain;

        public TerrainMacro(string name, string terrain)
        {
            this.name = name;
            this.terrain = terrain;
        }

        public TerrainMacro()
        {
        }

        public override string ToString()
        {
            return name + " (" + terrain + ")";
        }

        [InspectAttribute]
        public string parsedResult
        {
            get
            {
                // Parsing again first makes the inspector text follow edits to terrain made after
                // the cache was filled; for example, "=1>0" shows "Equals 1, Greater 0, ".
                generate();
                var result = string.Empty;
                if (parsedTerrain == null)
                    return result;
                for (var i = 0; i < parsedTerrain.Length; i++)
                {
                    result += parsedTerrain[i].mode + " " + parsedTerrain[i].treshold + ", ";
                }

                return result;
            }
        }

        [HideInInspector]
        public TerrainCondition[] parsedTerrain
        {
            get
            {
                if (_parsedTerrain == null)
                {
                    _parsedTerrain = TerrainMatcher.parseTerrain(terrain);
                }

                return _parsedTerrain;
            }
        }

        public void generate()
        {
            _parsedTerrain = TerrainMatcher.parseTerrain(terrain);
        }
    }

    public class TerrainMacroManager : PrefabSetup<TerrainMacroManager>
    {
        [AdvancedInspector.Collection(AlwaysExpanded = true)]
        public TerrainMacro[] macros;


        public TerrainMacroManager()
        {
            // Stores this object in the inherited _instance field, so the manager constructed last
            // is the one that field holds.
            _instance = this;
        }
    }
}
