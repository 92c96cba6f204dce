/*
 * Gives a settings component T a static Instance by scanning Resources for GameObjects that carry
 * T and caching the component from the first match. When none is found it logs an error and
 * returns null, and the next access scans again.
 */
using System.Collections.Generic;
using UnityEngine;
using Beldera;
using UnityEngine.Events;

abstract public class PrefabSetup<T> : MonoBehaviour where T : MonoBehaviour {
    protected static T _instance;

    static public T Instance {
        get {
            if (_instance == null) {
                // load all PrefabSetup prefab objects and if they are some object with Prefab script.
                List<GameObject> foundPrefabs = ResourceUtils.LoadPrefabsContaining<T>(string.Empty);
                if (foundPrefabs.Count > 0) {
                    // get first
                    _instance = foundPrefabs[0].GetComponent<T>();
                };
            }

            if (_instance == null) {
                Debug.LogError(typeof(T).Name + " not found. Make sure that you put prefab with settings to Resources folder.");
                return null;
            }

            return _instance;
        }
    }
}
