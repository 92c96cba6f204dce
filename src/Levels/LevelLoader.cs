/*
 * Loads scenes asynchronously behind a fade-to-black overlay and delivers queued per-scene
 * messages to registered receivers. loadLevel starts a coroutine that begins LoadSceneAsync with
 * activation held back. Update copies the load progress and fades the overlay in once progress
 * reaches 0.9. SwitchScene then saves PersistData and releases activation, and the overlay fades
 * out after the operation finishes. Messages are keyed by target scene name and are delivered when
 * a receiver registers or when all are processed. Delivered messages are only removed at the next
 * scene switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Beldera.Persist;
using PridaVia;

namespace Levels
{
    public class LevelLoader : Singleton<LevelLoader>
    {
        /// <summary>
        /// Holds the first instance to reach Start; any later instance destroys its own GameObject,
        /// so one loader survives across scene loads.
        /// </summary>
        private static LevelLoader uniqueTest;

        [AdvancedInspector.Inspect]
        private readonly List<MessageForLevel> messages = new List<MessageForLevel>();
        /// <summary>
        /// Messages already delivered in the current scene. They are taken out of messages, and
        /// this list is cleared, in SwitchScene.
        /// </summary>
        private readonly List<MessageForLevel> messagesToRemove = new List<MessageForLevel>();

        private MessageSend messageReceivers;

        private string sceneName = string.Empty;
        private AsyncOperation async = null;

        public delegate void MessageSend(MessageForLevel message);

        private void Start() {
            if (Application.isPlaying) { DontDestroyOnLoad(gameObject); }
            if (uniqueTest == null) { uniqueTest = this; }
            else { DestroyImmediate(gameObject); }
        }

        public void AddReceiver(MessageSend func)
        {
            // A new receiver immediately gets every pending message for the active scene, even
            // ones other receivers already saw.
            messageReceivers += func;
            ProcessMessages(func);
        }

        public void RemoveReceiver(MessageSend func)
        {
            messageReceivers -= func;
        }

        public void ProccessAllMesagges()
        {
            ProcessMessages(messageReceivers);
        }

        public void AddMessage(string levelName, string action, int parameter = -1, string group = "", int priority = 1) {

            // A message with a non-empty group replaces the first message of the same group unless
            // that one has strictly higher priority. For example, if group "x" holds priority 2,
            // adding priority 1 is rejected, while adding priority 2 or 3 replaces it.
            if (!group.Equals(string.Empty))
            {
                MessageForLevel mfl = null;

                foreach (var m in messages)
                {
                    if (m.group.Equals(group))
                    {
                        if (m.priority > priority)
                        {
                            CLogger.LogFormat<LevelLoader>("Message ({0}) can't be added. Higher priority message was already registered.",action);
                            return;
                        }
                        
                        mfl = m;
                        CLogger.LogFormat<LevelLoader>("Message ({0}) was replaced by message {1} with higher priority.", m.action, action);
                        break;
                    }
                }

                if (mfl != null) { messages.Remove(mfl); }
            }
            
            messages.Add(new MessageForLevel() {levelName = levelName, action = action, parameter = parameter, group = group, priority = priority});
            CLogger.LogFormat<LevelLoader>("adding message. Message count {0} ", messages.Count);
        }

        public void ClearMessages()
        {
            messages.Clear();
        }

        public float speed = 1f;
        public Animation loading;
        public Image fillProgress;
        public float progress;
        public Image black;
        #region private
        private void Awake() {
            // The overlay starts fully opaque; Update fades it out while no load is pending.
            Color clr = black.color;
            clr.a = 1f;
            black.color = clr;
        }

        private bool isLoading = false;

        public void loadLevel(string name)
        {
            // Requests are ignored while a load is running, so the first scene name wins until
            // loading ends.
            if(!isLoading) {
                sceneName = name;
                isLoading = true;
                StartCoroutine(LoadScene());
            }
        }

        IEnumerator LoadScene()
        {
            // An empty name clears the loading flag without starting a load.
            if(sceneName == string.Empty) { isLoading = false; yield break; }

            try {
                async = SceneManager.LoadSceneAsync(sceneName);
                if (async != null)
                {
                    // With activation held, Unity stops progress at 0.9 and the scene stays
                    // inactive until SwitchScene releases it after the fade-in.
                    async.allowSceneActivation = false;
                    CLogger.LogFormat<LevelLoader>("start loading {0}", sceneName);
                }
                else {
                    isLoading = false;
                }
            } catch (Exception e) {
                Console.WriteLine(e);
                // On failure the flag is reset so a later loadLevel call can try again.
                isLoading = false;
            }

            yield return async;
        }

        void SwitchScene() {
            // Delivered messages are dropped before the new scene activates, so they are not
            // resent there.
            foreach(MessageForLevel mes in messagesToRemove) {
                messages.Remove(mes);
            }
            messagesToRemove.Clear();
            CLogger.Log<LevelLoader>("switching");
            Singleton<PersistData, DontDestroyOnLoad>.Instance.Save(true);

            if (async != null) {
                async.allowSceneActivation = true;
            }
        }

        
        public void ProcessMessages(MessageSend func) {
            CLogger.Log<LevelLoader>("sending messages");
            string currentName = SceneManager.GetActiveScene().name;
            foreach (MessageForLevel mess in messages) {
                if (currentName.Equals(mess.levelName)) {
                    CLogger.LogFormat<LevelLoader>("checking message {0}, waiters: {1}", mess.action, messageReceivers.GetInvocationList().Length);
                    // Matches are queued for removal instead of being removed here, because
                    // messages is being enumerated. A message delivered twice is queued twice.
                    mess.usedCount++;
                    messagesToRemove.Add(mess);
                    try
                    {
                        func(mess);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat("Error while sending level message: {0}\n Stack trace:\n{1}", ex.Message, ex.StackTrace);
                        // After logging, the exception is rethrown, which stops delivery of the
                        // remaining messages.
                        throw;
                    }
                }
            }
        }

        private bool fadingOut = false;
        private void Update() {
            const float safeFrameRate = 0.3f;
            // Frames longer than 0.3 s of unscaled time are skipped entirely, so a hitch cannot
            // make the fade jump.
            if (Time.unscaledDeltaTime > safeFrameRate) {
                return;
            }
            
            // Fade-in: alpha rises by unscaledDeltaTime times speed each frame. With speed 1 it
            // climbs from 0 to 1.3 in about 1.3 s, passing full black before the switch at 1.3.
            if (async != null && (progress >= 0.9f) && !fadingOut)
            {
                if (black.color.a >= 1.3f)
                {
                    // Setting fadingOut stops this branch from running again, so SwitchScene is
                    // called once per load.
                    fadingOut = true;
                    SwitchScene();
                    CLogger.Log<LevelLoader>("done loading");
                    isLoading = false;
                }

                if (!black.IsActive())
                {
                    // A hidden overlay restarts from alpha 0 before it is shown.
                    Color c = black.color;
                    c.a = 0;
                    black.color = c;
                    black.gameObject.SetActive(true);
                }
                Color color = black.color;
                color.a += Time.unscaledDeltaTime * speed;
                black.color = color;
            } else if (black.IsActive())
            {
                // Fade-out runs after the released load completes, or when no load is pending.
                // Reaching alpha 0 hides the overlay and resets all load state.
                if ((fadingOut && async.isDone) || async == null)
                {
                    Color color = black.color;
                    color.a -= Time.unscaledDeltaTime * speed;
                    black.color = color;
                    if (color.a <= 0)
                    {
                        black.gameObject.SetActive(false);
                        fadingOut = false;
                        async = null;
                        progress = 0f;
                    }
                }
            }

            if(async != null) {
                progress = async.progress;
                if (fillProgress != null && !fillProgress.IsDestroyed()) {
                    // Progress stays at or below 0.9 while activation is held, so dividing by 0.9
                    // maps it to a 0–1 fill; for example, 0.45 fills half.
                    fillProgress.fillAmount = progress / 0.9f;
                }
            }
        }

        public void setColor(Color c) {
            // Only the RGB of c is kept; alpha is forced to 0 so the overlay starts transparent.
            c.a = 0f;
            black.color = c;

        }
        #endregion
    }
}
