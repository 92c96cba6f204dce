using System;
using System.Collections.Generic;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;
using TMPro;
using UnityEngine;

namespace Beldera.Challenges
{
    /// <summary>
    /// The actual challenge: a record of the Challenge table, kept in PersistData with the time it was picked and
    /// the custom value of its kind, so it outlives a restart. In the tower scene the manager hands it to every
    /// checker (only the checker of its kind takes it), pays its reward once it is done, and picks the next one
    /// newChallengeAfter seconds later, or at once on RenewChallenge.
    /// </summary>
    public class ChallengeManager : MonoBehaviour
    {
        public const string idKey = "challengeId", timeKey = "challengeTime", customKey = "challengeCustom", customTimeKey = "challengeCustomTime";

        public enum ChallengeState
        {
            HaveChallenge,
            WaitForChallenge
        }

        public static ChallengeManager instance;

        public List<ChallengeChecker> checkers = new List<ChallengeChecker>();
        /// <summary>
        /// Seconds of real time between a done challenge and the next one.
        /// </summary>
        public float newChallengeAfter = 300;
        public TMP_Text challengeText;

        private Challenge checkedChallenge;
        private int checkedCount = -1;

        public ChallengeState State
        {
            get { return GetActualChallenge() != null ? ChallengeState.HaveChallenge : ChallengeState.WaitForChallenge; }
        }

        /// <summary>
        /// Id of the actual challenge; 0 while none is held.
        /// </summary>
        public static int ActualChallengeId
        {
            get { return PersistData.Instance.Get<int>(idKey); }
            set { PersistData.Instance.Set(idKey, value); }
        }

        /// <summary>
        /// When the actual challenge was picked, or when the last one was done (ticks, UTC).
        /// </summary>
        public static long LastChallengeTime
        {
            get { return PersistData.Instance.Get<long>(timeKey); }
            set { PersistData.Instance.Set(timeKey, value); }
        }

        /// <summary>
        /// The LastChallengeTime that ChallengeCustomValue was picked for.
        /// </summary>
        public static long ChallengeCustomTime
        {
            get { return PersistData.Instance.Get<long>(customTimeKey); }
            set { PersistData.Instance.Set(customTimeKey, value); }
        }

        public static string ChallengeCustomValue
        {
            get { return PersistData.Instance.Get<string>(customKey) ?? string.Empty; }
            set { PersistData.Instance.Set(customKey, value ?? string.Empty); }
        }

        public static Challenge GetActualChallenge()
        {
            Challenge challenge;
            int id = ActualChallengeId;
            return id != 0 && JSONBaseManager.getDatabase<Challenge>().data.TryGetValue(id, out challenge) ? challenge : null;
        }

        /// <summary>
        /// Picks another challenge at random among those that can be done now. One whose custom value could not be
        /// picked (emptyPicks) is left out; with no candidate none is held.
        /// </summary>
        public static void RandomPickChallenge()
        {
            int actual = ActualChallengeId;
            List<Challenge> candidates = new List<Challenge>();
            foreach (Challenge challenge in JSONBaseManager.getDatabase<Challenge>().data.Values)
            {
                if (challenge.Type != null && challenge.id != actual && challenge.emptyPicks == 0 && challenge.Type.CanBeDone())
                    candidates.Add(challenge);
            }
            ActualChallengeId = candidates.Count == 0 ? 0 : candidates[UnityEngine.Random.Range(0, candidates.Count)].id;
            TouchTime();
        }

        // A new time, later than the last one even within one clock tick, so a new pick always picks its custom value.
        private static void TouchTime()
        {
            LastChallengeTime = Math.Max(DateTime.UtcNow.Ticks, LastChallengeTime + 1);
        }

        public void Awake()
        {
            instance = this;
        }

        public void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        public void RenewChallenge()
        {
            RandomPickChallenge();
        }

        /// <summary>
        /// Pays the reward of the actual challenge and counts it done; a challenge that is not the actual one (already
        /// confirmed, or replaced) pays nothing.
        /// </summary>
        public void ConfirmChallenge(Challenge challenge)
        {
            if (challenge == null || challenge != GetActualChallenge())
                return;
            MoneyManager.addCoins(challenge.Type.GetReward());
            challenge.userData++;
            ActualChallengeId = 0;
            TouchTime();
        }

        public void Update()
        {
            Challenge actual = GetActualChallenge();
            if (actual == null && DateTime.UtcNow.Ticks - LastChallengeTime >= (long)(newChallengeAfter * TimeSpan.TicksPerSecond))
            {
                RandomPickChallenge();
                actual = GetActualChallenge();
            }
            // Checkers register in their Start, so a checker that comes later is handed the challenge too.
            if (actual != checkedChallenge || checkers.Count != checkedCount)
                CheckAll(actual);
        }

        private void CheckAll(Challenge actual)
        {
            checkedChallenge = actual;
            checkedCount = checkers.Count;
            if (actual != null)
            {
                foreach (ChallengeChecker checker in checkers.ToArray())
                {
                    // Picking its custom value may draw another challenge; the next frame hands that one out.
                    if (GetActualChallenge() != actual)
                        return;
                    checker.Check(actual);
                }
            }
            if (challengeText != null)
                challengeText.SetTranslatedText(actual == null ? string.Empty : actual.Type.GetName());
        }
    }
}
