/*
 * Defines marker types used as the second type argument of Singleton, and a one-argument Singleton
 * that passes DontDestroyOnLoad.
 */
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEngine {
    public abstract class SingletonType {}
    public class DontDestroyOnLoad : SingletonType { }
    public class DestroyOnLoad : SingletonType { }
    public abstract class Singleton<T> : Singleton<T, DontDestroyOnLoad> where T : MonoBehaviour
    {
    }
}
