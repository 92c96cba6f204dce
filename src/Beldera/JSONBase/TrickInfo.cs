using System;

namespace Beldera.JSONBase
{
    // A trick of the trick tree. userData above 0 means bought; similarTo is the id of the trick whose
    // ownership a variant shares, or -1.
    [Serializable]
    public class TrickInfo : Storable, IComparable<TrickInfo>
    {
        public string name;
        public int gesture;
        public int price;
        public bool defaultAllowed;
        public int similarTo = -1;
        public string stateName;
        public bool multiCountable;
        public int terrainIconIndex;
        public bool setPreviewTerain;
        public string previewTerrain;
        public string tutorialTerrainPattern;
        // Null when no trick has this name.
        public static TrickInfo GetByName(string name)
        {
            foreach (var trick in JSONBaseManager.getDatabase<TrickInfo>().data.Values)
            {
                if (trick.name == name)
                {
                    return trick;
                }
            }
            return null;
        }
        // Cheaper tricks first, then by id.
        public int CompareTo(TrickInfo other)
        {
            if (other == null) return 1;
            int byPrice = price.CompareTo(other.price);
            return byPrice != 0 ? byPrice : id.CompareTo(other.id);
        }
    }
}
