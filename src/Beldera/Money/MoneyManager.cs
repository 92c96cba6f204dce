using Beldera.Persist;

namespace Beldera.Money
{
    // The coin wallet; the balance is kept in PersistData under "money".
    public static class MoneyManager
    {
        public const string moneyKey = "money";

        public static int GetMoneyAmount()
        {
            return PersistData.Instance.Get<int>(moneyKey);
        }
        // Spends the price if there are enough coins; otherwise nothing changes.
        public static bool buy(int price)
        {
            if (price < 0 || GetMoneyAmount() < price) return false;
            PersistData.Instance.Set(moneyKey, GetMoneyAmount() - price);
            return true;
        }
        // buy, saved at once (a purchase in the middle of a run, where no scene change saves it).
        public static bool ForceBuy(int price)
        {
            if (!buy(price)) return false;
            PersistData.Instance.Save(true);
            return true;
        }

        public static void addCoins(int amount, bool invokeCallbacks = true)
        {
            PersistData.Instance.Set(moneyKey, GetMoneyAmount() + amount, invokeCallbacks);
        }

        public static void SetForceMoney(int amount)
        {
            PersistData.Instance.Set(moneyKey, amount);
        }
    }
}
