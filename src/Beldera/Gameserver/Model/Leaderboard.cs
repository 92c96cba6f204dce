/*
 * Named leaderboard holding an id and an array of score entries.
 */
using UnityEngine;

namespace Beldera.Gameserver.Model
{
    public class Leaderboard : IAPIResult
    {
        public string name;
        public string id;
       [SerializeField] public ScoreItem[] data;
    }
}
