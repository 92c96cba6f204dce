using UnityEngine;

namespace Beldera.Gameserver
{
    // Which outfits give which achievements (ClothAchievementChecker checks them).
    public class ClothAchievementSetup : ScriptableObject
    {
        public ClothAchievementChecker.ClothAch[] achievementsToCheck = new ClothAchievementChecker.ClothAch[0];
    }
}
