/*
 * Serializable achievement record with a key, display texts, an SVG icon and a step count;
 * ToString joins key and name.
 */
using System;
using UnityEngine;
using SVGImporter;

namespace Beldera.Gameserver.Model
{
    [Serializable]
    public class Achievement
    {
        public string key;
        public string name;
        public string desc;
        public SVGAsset icon;
        public int steps = 1;
        public override string ToString()
        {
            return key + " - " + name;
        }
    }
}
