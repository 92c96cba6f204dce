/*
 * Pluggable yes/no checks that a guide step can wait on, each a component polled through Result.
 * One compares the player's money with a threshold, one requires every listed child condition to
 * pass, and one reports whether a named trick has positive user data and returns a configurable
 * answer either way.
 */
using Beldera.JSONBase;
using Beldera.Money;
using UnityEngine;

namespace Beldera.Guide {
    public abstract class GuideCondition : MonoBehaviour
    {
        public abstract bool Result();
    }

    public class MinMoneyCondition : GuideCondition
    {
        public int minMoneyToContinue;

        public override bool Result()
        {
            return MoneyManager.GetMoneyAmount() >= minMoneyToContinue;
        }
    }

    [System.Serializable]
    public class MultiCondition : GuideCondition
    {
        public GuideCondition[] conditions;

        public override bool Result()
        {
            // Stops at the first child that fails. An empty array passes.
            for (int i = 0; i < conditions.Length; i++)
            {
                if (!conditions[i].Result())
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class TrickPurchased : GuideCondition
    {
        public string trickName;
        public bool resultIfPurchased;

        bool inited;

        Database<TrickInfo> db;
        TrickInfo trick;

        public void Awake()
        {
            Init();
        }

        void Init()
        {
            // Result also calls Init, so the lookup works even if Result runs before Awake. The
            // lookup happens only once, so a trick not found then stays null.
            if (inited) return;
            inited = true;

            db = JSONBaseManager.getDatabase<TrickInfo>();
            trick = TrickInfo.GetByName(trickName);
        }

        public override bool Result()
        {
            Init();

            // An unknown trick name fails whatever resultIfPurchased is set to.
            if (trick == null) return false;

            // With resultIfPurchased false the condition passes only while the trick's user data
            // is zero or below.
            if (trick.userData > 0)
            {
                return resultIfPurchased;
            }
            else
            {
                return !resultIfPurchased;
            }
        }
    }
}
