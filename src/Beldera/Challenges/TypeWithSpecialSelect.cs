/*
 * Base for challenge types whose target trick is picked at runtime by a subclass's PickCustom. The
 * pick is stored in ChallengeManager's static custom value and time, so other instances reuse it.
 */
using Beldera.JSONBase;
using Newtonsoft.Json;
using System;
using AdvancedInspector;

namespace Beldera.Challenges
{
    public abstract class TypeWithSpecialSelect : Type
    {
        [JsonIgnore]
        protected string tempCustom = string.Empty;

        


        public string GetSpecial()
        {
            // A new pick happens only for the actual challenge, and only when the last challenge
            // time differs from the time of the stored pick. An empty pick for the actual
            // challenge increments emptyPicks and requests a random re-pick.
            if(ChallengeManager.LastChallengeTime != ChallengeManager.ChallengeCustomTime && ChallengeManager.ActualChallengeId == Parent.id)
            {
                string picked = PickCustom();
                if (string.IsNullOrEmpty(picked) && ChallengeManager.GetActualChallenge() == Parent)
                {
                    Parent.emptyPicks ++;
                    ChallengeManager.RandomPickChallenge();
                }
                ChallengeManager.ChallengeCustomValue = picked;
                ChallengeManager.ChallengeCustomTime = ChallengeManager.LastChallengeTime;
                tempCustom = picked;
            }
            // An instance that did not pick takes the shared stored value.
            if(tempCustom == string.Empty) tempCustom = ChallengeManager.ChallengeCustomValue;
            return tempCustom;
        }

        protected abstract string PickCustom();


    }
}
