/*
 * Exposes one int key to UnityEvents: Add and Substract read the value and write it back, a
 * missing key reads as 0, and Set skips unchanged values.
 */
using UnityEngine;

namespace Beldera.Persist
{
	public class PersistIntSetter : MonoBehaviour
	{
		public string key;

		public void Set(int value)
		{
			PersistData.Instance.Set(key, value);
		}

		public void Add(int value)
		{
			PersistData.Instance.Set(key, PersistData.Instance.Get<int>(key) + value);
		}

		public void Substract(int value)
		{
			PersistData.Instance.Set(key, PersistData.Instance.Get<int>(key) - value);
		}

		public int Get()
		{
			return PersistData.Instance.Get<int>(key);
		}
	}
}
