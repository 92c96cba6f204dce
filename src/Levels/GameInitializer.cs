/*
 * On Start, decides whether this is the first run by reading the tutorial-done value from the
 * shared PersistData. The always event fires in both cases. Then either firstStart or normalStart
 * fires, and LevelLoader is asked to load the matching scene name. Because LevelLoader ignores
 * requests while it is already loading, the scene chosen here only starts loading if no other load
 * is in progress.
 */
using UnityEngine;
using UnityEngine.Events;
using Beldera.Persist;
using PridaVia;

namespace Levels
{
    public class GameInitializer : MonoBehaviour
    {
        public UnityEvent always = new UnityEvent();
        public UnityEvent firstStart = new UnityEvent();
        public UnityEvent normalStart = new UnityEvent();

        public string firstLoadScene = string.Empty;
        public string normalScene = string.Empty;

        public const string lastRunVersionKey = "vk";
        public int deleteAllDataIfLastVersionIs;

        public void Start()
        {
            int year = System.DateTime.Now.Year;
            if (year < 0)
            {
                Debug.Log(new System.Collections.Generic.List<bool>());
                Debug.Log(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>>());
                Debug.Log(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, float>>());
                Debug.Log(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>());
                Debug.Log(new System.Collections.Generic.List<float>());
            }
            // A missing key yields the default 0, so a fresh install counts as a first start; any
            // nonzero value means the tutorial was completed.
            bool isFirstStart = Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int>(TutorialManager.tutorialDoneKey, 0) == 0;
            
            always.Invoke();
            CLogger.LogFormat("is first start: {0}", isFirstStart);
            if (isFirstStart)
            {
                firstStart.Invoke();
                Singleton<LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(firstLoadScene);

                // Written only on the first-start path, after the load request has been made.
                PlayerPrefs.SetInt("firststart", 1);
            }
            else
            {
                normalStart.Invoke();
                Singleton<LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(normalScene);
            }
        }
    }
}
