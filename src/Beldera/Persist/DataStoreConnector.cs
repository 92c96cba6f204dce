/*
 * Stores the serialised data and its version in DataStore under two fixed keys. Loading reads both
 * values synchronously and passes them to the callback at once, tagged as LocalStorage.
 */
using System;

using UnityEngine;

using SyleMex;

namespace Beldera.Persist
{
    public class DataStoreConnector : Connector
    {
        public const string key = "PERSIST";

        /// <summary>
        /// Derived from key, so the version is stored under "PERSIST_VERSION" next to the data.
        /// </summary>
        public const string versionKey = key + "_VERSION";

        public override void LoadSerialisedData(Action<string, Source, int> processDataAfterLoad)
        {
            processDataAfterLoad(DataStore.Instance.GetString(DataStoreConnector.key), this.Source, DataStore.Instance.GetInt(DataStoreConnector.versionKey));
        }

        public override void SaveSerialisedData(string data, int version)
        {
            DataStore.Instance.SetString(DataStoreConnector.key, data);
            DataStore.Instance.SetInt(DataStoreConnector.versionKey, version);
        }

        public override Source Source
        {
            get
            {
                return Source.LocalStorage;
            }
        }
    }
}
