using System;

namespace Beldera.JSONBase
{
    // A record of a JSON table, keyed by id. userData is the player's part of the record (a bought
    // trick, a count of done challenges): setting it saves the table's user part.
    [Serializable]
    public class Storable
    {
        public int id;

        [NonSerialized]
        internal IDatabase owner;
        int _userData;

        public int userData
        {
            get { return _userData; }
            set
            {
                if (_userData == value) return;
                _userData = value;
                if (owner != null) owner.save();
            }
        }

        internal void SetUserData(int value)
        {
            _userData = value;
        }
    }
}
