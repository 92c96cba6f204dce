using System;
using Beldera.Persist;
using UnityEngine;

namespace Bonusator
{
    /// <summary>
    /// The upgrade path of one bonus: a price and a limit per level, level 0 given free. The reached level and the
    /// stock are kept in PersistData under the store id, so both outlast a restart.
    /// </summary>
    [CreateAssetMenu]
    public class BonusSetup : ScriptableObject
    {
        [Serializable]
        public class Step
        {
            public int price;
            public int limit;
        }

        /// <summary>
        /// The stock of the bonus; a stock never used yet holds the limit.
        /// </summary>
        public class Stock
        {
            private readonly BonusSetup setup;

            public Stock(BonusSetup setup)
            {
                this.setup = setup;
            }

            public int storedCount
            {
                get { return PersistData.Instance.Get(setup.Key("count"), setup.GetLimit()); }
                set { PersistData.Instance.Set(setup.Key("count"), value); }
            }
        }

        public int storeId;
        public string bonusName;
        public Step[] levels;

        public Stock Product
        {
            get { return new Stock(this); }
        }

        private string Key(string what)
        {
            return "bonus" + storeId + "." + what;
        }

        private int level
        {
            get { return Mathf.Clamp(PersistData.Instance.Get<int>(Key("level")), 0, levels.Length - 1); }
        }

        public int GetLimit()
        {
            return levels[level].limit;
        }

        public bool Increasable()
        {
            return level < levels.Length - 1;
        }

        /// <summary>
        /// The price of the next level; when fully upgraded, the price of the last.
        /// </summary>
        public int GetNextPrice()
        {
            return levels[Mathf.Min(level + 1, levels.Length - 1)].price;
        }

        /// <summary>
        /// How much the next level raises the limit; when fully upgraded, what the last level added. Needs two levels.
        /// </summary>
        public int GetNextDeltaIncrement()
        {
            int next = Mathf.Max(1, Mathf.Min(level + 1, levels.Length - 1));
            return levels[next].limit - levels[next - 1].limit;
        }

        public void Upgrade()
        {
            if (Increasable())
            {
                PersistData.Instance.Set(Key("level"), level + 1);
                Reset();
            }
        }

        /// <summary>
        /// 0 at the first level, 1 when fully upgraded.
        /// </summary>
        public float GetProgress()
        {
            return levels.Length > 1 ? (float)level / (levels.Length - 1) : 1f;
        }

        /// <summary>
        /// Fills the stock up to the limit, as before each run from the menu.
        /// </summary>
        public void Reset()
        {
            Product.storedCount = GetLimit();
        }
    }
}
