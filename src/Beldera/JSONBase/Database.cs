using System.Collections.Generic;
using System.Linq;
using Beldera.Persist;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace Beldera.JSONBase
{
    // One table, read from Resources/JSONBase/<name> (a list of records, or an object keyed by
    // id). The user part of its records is kept in PersistData under getUid() as pairs id, userData,
    // so it survives a restart and follows a server sync.
    public class Database<T> : IDatabase where T : Storable, new()
    {
        public Dictionary<int, T> data = new Dictionary<int, T>();
        public UnityEvent onUpdated = new UnityEvent();

        readonly string name;
        readonly Dictionary<int, int> tableUserData = new Dictionary<int, int>();
        bool list = true;
        PersistData store;

        public Database(string name)
        {
            this.name = name;
        }

        public void load(string stringData = null, bool loging = true)
        {
            if (stringData == null)
            {
                var asset = Resources.Load<TextAsset>(JSONBaseManager.folder + name);
                if (asset == null)
                {
                    Debug.LogError("#jsonbase# Table " + name + " not found.");
                    return;
                }
                stringData = asset.text;
            }
            list = stringData.TrimStart().StartsWith("[");
            IEnumerable<T> records;
            try
            {
                records = list
                    ? JsonConvert.DeserializeObject<T[]>(stringData, JSONBaseManager.settings)
                    : (IEnumerable<T>)JsonConvert.DeserializeObject<Dictionary<int, T>>(stringData, JSONBaseManager.settings).Values;
            }
            catch (JsonException e)
            {
                Debug.LogError("#jsonbase# Table " + name + " not read: " + e.Message);
                return;
            }
            data.Clear();
            tableUserData.Clear();
            foreach (var record in records)
            {
                record.owner = this;
                data.Add(record.id, record);
                tableUserData.Add(record.id, record.userData);
            }
            if (loging) Debug.Log("#jsonbase# " + name + ": " + data.Count + " records");
            if (store != null) MergeUserPart();
            onUpdated.Invoke();
        }
        // Writes the user part into PersistData (nothing before the table is bound to one).
        public void save()
        {
            if (store == null) return;
            var pairs = new List<int>();
            foreach (var record in data.Values)
            {
                pairs.Add(record.id);
                pairs.Add(record.userData);
            }
            store.Set(getUid(), pairs.ToArray());
        }
        // Binds the table to the PersistData that exists now; a new one (a new start) gives its user
        // part to the records, which callers keep holding.
        internal void Bind()
        {
            PersistData current = PersistData.Exists ? PersistData.Instance : null;
            if (ReferenceEquals(current, store)) return;
            store = current;
            if (current == null) return;
            current.Subscribe(OnStored, getUid());
            MergeUserPart();
            onUpdated.Invoke();
        }

        void OnStored(Source source)
        {
            // The table's own writes come as UserChange; stored or server data is merged.
            if (source == Source.UserChange) return;
            MergeUserPart();
            onUpdated.Invoke();
        }

        void MergeUserPart()
        {
            int[] pairs = store.Get<int[]>(getUid()) ?? new int[0];
            var stored = new Dictionary<int, int>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                stored[pairs[i]] = pairs[i + 1];
            }
            foreach (var record in data.Values)
            {
                int value;
                record.SetUserData(stored.TryGetValue(record.id, out value) ? value : tableUserData[record.id]);
            }
        }

        public void add()
        {
            var record = new T { id = getMaxId() + 1 };
            record.owner = this;
            data.Add(record.id, record);
            tableUserData.Add(record.id, 0);
        }

        public T[] ToArray()
        {
            return data.Values.ToArray();
        }

        public void toList()
        {
            list = true;
        }

        public bool isList()
        {
            return list;
        }

        public void toDictionary()
        {
            list = false;
        }

        public int getCount()
        {
            return data.Count;
        }

        public string getUid()
        {
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }

        public int getMaxId()
        {
            return data.Count == 0 ? 0 : data.Keys.Max();
        }
    }
}
