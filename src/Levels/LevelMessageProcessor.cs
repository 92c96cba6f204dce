/*
 * A scene component that registers with LevelLoader on Awake and unregisters on destroy, turning
 * delivered messages into UnityEvent calls. For each message, every entry whose message string
 * equals the action is invoked with the message's integer parameter. Several entries may match one
 * action, and each of them fires.
 */
using UnityEngine;
using UnityEngine.Events;
using Beldera.Persist;

namespace Levels
{
    public class LevelMessageProccessor : MonoBehaviour
    {
        [SerializeField]
        public MessageProccess[] proccesses;

        public void Awake()
        {
            Singleton<LevelLoader, DontDestroyOnLoad>.Instance.AddReceiver(MessageReceived);
        }

        public void OnDestroy()
        {
            // Unregisters only if the loader still exists.
            if (Singleton<LevelLoader, DontDestroyOnLoad>.Exists) { Singleton<LevelLoader, DontDestroyOnLoad>.Instance.RemoveReceiver(MessageReceived); }
        }

        private void MessageReceived(MessageForLevel message)
        {
            for (int i = 0; i < proccesses.Length; i++)
            {
                if (proccesses[i].message.Equals(message.action))
                {
                    proccesses[i].onReceived.Invoke(message.parameter);
                }
            }
        }
    }

    [System.Serializable]
    public class MessageForLevel {
        public string levelName;
        public string action;
        /// <summary>
        /// Set to -1 when AddMessage is called without a parameter.
        /// </summary>
        public int parameter;
        public int usedCount;
        public string group;
        public int priority;
    }
    [System.Serializable]
    public class UnityEventInt : UnityEvent<int> { }
    [System.Serializable]
    public class MessageProccess {
        public string message;
        public UnityEventInt onReceived = new UnityEventInt();
    }
}
