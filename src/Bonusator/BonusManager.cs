/*
 * Scene singleton that holds the configured bonuses. It looks them up by store id and forwards
 * actions to them. When a game ends, it checks whether any bonus can be upgraded with the money on
 * hand and, for the first one it finds, queues a hint and picks an end-game variant.
 */
using Beldera;
using Beldera.Money;
using UnityEngine;

namespace Bonusator
{
    public class BonusManager : Singleton<BonusManager, DestroyOnLoad>
    {
        [SerializeField]
        public Bonus[] bonuses;

        // Use this for initialization
        void Start()
        {
            // Runs the upgrade check on every EndGame event.
            LevelOperations.Instance.subscribe<EndGame>(CheckForUpdatableBonus);
        }

        // Update is called once per frame
        void Update()
        {

        }

        public Bonus getBonusById(int id)
        {
            foreach (Bonus b in bonuses)
            {
                if (b.bonus != null && b.bonus.storeId == id)
                    return b;
            }
            Debug.LogWarning("BONUSATOR: Bonus with id " + id + " not found.");
            // When no id matches, the caller gets a new Bonus whose fields are all unset, not
            // null.
            return new Bonus();
        }

        public bool isAvaiable(Bonus bonus)
        {
            return bonus.isAvaiable();
        }

        public void action(Bonus bonus)
        {
            bonus.action();
        }

        public void CheckForUpdatableBonus()
        {
            PridaVia.CLogger.Log("#guide# Check if bonus is updatable");
            // Stops at the first bonus that can be upgraded and is affordable; every other bonus
            // with a setup only gets a diagnostic log line.
            for (int i = 0; i < bonuses.Length; i++)
            {
                if ((bonuses[i].bonus != null) && bonuses[i].bonus.Increasable() && (bonuses[i].bonus.GetNextPrice() <= MoneyManager.GetMoneyAmount()))
                {
                    PridaVia.CLogger.LogFormat("#guide# Add variant update bonus {0}.", bonuses[i].bonus.name);
                    Singleton<Levels.LevelLoader, DontDestroyOnLoad>.Instance.AddMessage("menu", "BONUS_UPDATE", -1, "hint", 4);
                    EndGameController.instance.SetVariant("BONUS_UPDATE");
                    return;
                }
                else if (bonuses[i].bonus != null)
                {
                    PridaVia.CLogger.LogFormat("#guide# test bonus {0}: {1} {2} {3}", bonuses[i].name, (bonuses[i].bonus != null), bonuses[i].bonus.Increasable(), (bonuses[i].bonus.GetNextPrice() <= MoneyManager.GetMoneyAmount()));
                }
            }
        }
    }
}
