/*
 * Base class of the serialized challenge goals: it stores name and reward, and subclasses can
 * override the getters, the trick preview text and whether the goal can currently be done.
 */
using System;
using Newtonsoft.Json;

namespace Beldera.Challenges
{
    // What a challenge asks for. GetName gives "name|param" for the translator.
    [Serializable]
    public abstract class Type
    {
        public string name;
        public int reward;

        /// <summary>
        /// Excluded from both binary and JSON serialization, so it is null after loading until code
        /// sets it.
        /// </summary>
        [NonSerialized, JsonIgnore]
        public Challenge Parent;

        public virtual string GetName()
        {
            return name;
        }

        public virtual int GetReward()
        {
            return reward;
        }

        public virtual string GetTrickPreviewName()
        {
            return string.Empty;
        }

        public virtual bool CanBeDone()
        {
            return true;
        }
    }
}
