/*
 * A serializable record that ties a store-backed BonusSetup to its icon, effect handler and
 * in-game spawn prefab. action hands the record to its handler, and counts and consumption read or
 * change the setup's Product.storedCount directly.
 */
using System;
using UnityEngine;

namespace Bonusator
{
    [Serializable]
    public class Bonus
    {
        public string name;
        public BonusSetup bonus;
        public Sprite icon;
        public BonusHandler handler;
        public AbstractBonusPoint inGameSpawnObject;

        public void action()
        {
            // Uses the handler's default consume = true, so triggering a bonus this way always
            // spends stock.
            handler.action(this);
        }

        public void consume(int amount)
        {
            bonus.Product.storedCount -= amount;
        }

        public int getBuyIncrement()
        {
            return bonus.GetNextDeltaIncrement();
        }

        public string getUnit()
        {
            return "Deprecated";
        }

        public int getCount()
        {
            return bonus.Product.storedCount;
        }

        [Obsolete("Method1 is deprecated, always returns true. Use product store count or getCount() to determine avaiability")]
        public bool isAvaiable()
        {
            return true;
        }
    }
}
