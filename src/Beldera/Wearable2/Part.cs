/*
 * Describes pieces spawned for a cloth item. SpawnablePart names a prefab and its parent structure
 * item, picked from a static list, optionally limited to a category. A Part component marks the
 * spawned object with its item id and, at runtime, its Item.
 */
using AdvancedInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
namespace Beldera.Wearable2 {
    [Serializable]
    public class SpawnablePart {
        [ExpandableAttribute(false), Restrict("possibleNames", RestrictDisplay.Toolbox)]
        public StructureItem parentId;
        public Part prefab;
        public Category onlyWithCategory;
        public bool skipNextPartsIfSpawned;
        [HideInInspector]
        public static List<StructureItem> parents;

        public List<StructureItem> possibleNames() {
            return parents;
        }
    }

    public class Part : MonoBehaviour {
        public int itemId;
        [NonSerialized, HideInInspector]
        public Item item;
    }
}
