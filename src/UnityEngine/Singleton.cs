namespace UnityEngine
{
    // One registered object of T per closed type: the registered one, else the first active T,
    // else (last resort) a new GameObject with T, kept across loads when S is DontDestroyOnLoad.
    // Objects found in a scene keep their own lifetime. Subclasses have their own Awake.
    public abstract class Singleton<T, S> : MonoBehaviour where T : MonoBehaviour where S : SingletonType
    {
        private static T _instance;

        public bool disableMark;

        protected Singleton()
        {
        }

        // Shared by all singletons: set on quit, cleared when a singleton object is created again.
        protected static bool applicationIsQuitting
        {
            get { return SingletonQuitFlag.value; }
            set { SingletonQuitFlag.value = value; }
        }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null && !typeof(T).IsAbstract)
                {
                    GameObject singleton = new GameObject(typeof(T).Name + " (Singleton)");
                    if (typeof(S) == typeof(DontDestroyOnLoad))
                    {
                        DontDestroyOnLoad(singleton);
                    }
                    T created = singleton.AddComponent<T>();
                    if (_instance == null)
                    {
                        _instance = created;
                    }
                    applicationIsQuitting = false;
                }
                return _instance;
            }
        }

        // Never creates one.
        public static bool Exists
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance != null;
            }
        }

        public virtual void OnDestroy()
        {
            if (ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
        }

        public virtual void OnApplicationQuit()
        {
            applicationIsQuitting = true;
        }
    }

    internal static class SingletonQuitFlag
    {
        public static bool value;
    }
}
