/*
 * An abstract component contract for saving one serialised string with an integer version, loading
 * it through a callback, and reporting its Source.
 */
using UnityEngine;

using System;

namespace Beldera.Persist
{
    public abstract class Connector : MonoBehaviour
    {
        public abstract void SaveSerialisedData(string data, int version);
        public abstract void LoadSerialisedData(Action<string, Source, int> processDataAfterLoad);

        public abstract Source Source { get; }
    }
}
