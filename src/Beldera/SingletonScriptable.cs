/*
 * Gives a ScriptableObject subclass one lazily loaded shared instance, loaded from Resources under
 * a name built from the type name. If no asset is found, an empty in-memory instance is created
 * and an error is logged.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

using Beldera;

namespace Beldera {
public abstract class SingletonScriptable<T> : ScriptableObject, ISingletonScriptable where T : ScriptableObject
{
    static private T _instance;
    public static string GetPath<V>()
    {
        Type type = typeof(V);
        // For a type named GameSettings this gives "_Game_Settings", so the path becomes
        // "CONFIG_GAME_SETTINGS".
        string name = Regex.Replace(type.Name, "([A-Z])", "_$0");
        return "CONFIG" + name.ToUpper();
    }

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                string path = GetPath<T>();
                _instance = Resources.Load<T>(path);

                if (_instance == null)
                {
                    _instance = CreateInstance<T>();
                    Debug.LogError("Missing Singleton scriptable object");
                }
            }
            return _instance;
        }
    }
}
}
