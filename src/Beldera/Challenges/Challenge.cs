using System;
using System.Runtime.Serialization;
using Beldera.JSONBase;

namespace Beldera.Challenges
{
    // A record of the Challenge table. userData counts how often it was done; its Type is linked back
    // to it when the table is read.
    [Serializable]
    public class Challenge : Storable
    {
        public Type Type;
        public int emptyPicks;

        [OnDeserialized]
        void LinkType(StreamingContext context)
        {
            if (Type != null) Type.Parent = this;
        }
    }
}
