/*
 * Connects the game to a debug server and keeps a buffer of warning, error, assert and exception
 * log messages. On start it makes itself persistent across scenes and logs in with the device's
 * identity. A login response without an error starts a session ping every ten seconds, while an
 * error response or a network failure quits the application a second later. Each public method
 * starts a coroutine that posts or fetches one thing: a report carrying the buffered logs, a vote,
 * category or report lists handed to a callback, or a screenshot whose server reply goes to a
 * callback. Calls that use the tester id expect login to have finished first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PridaVia;
using AdvancedInspector;

namespace Beldera.Gameserver.Debugger {
    public class Debugger : Singleton<Debugger>
    {
        /// <summary>
        /// Loaded in init from the settings asset; its serverAddress prefixes every URL this class
        /// requests.
        /// </summary>
        public DebuggerSettings settings;

        IEnumerator connection;
        /// <summary>
        /// Filled from the login response; sendRecord and sessionCheck read tester.id from it, so
        /// they are meant to run only after a successful login.
        /// </summary>
        public LoginInfo loginInfo;
        string textTodisplay = string.Empty;
        /// <summary>
        /// Optional label; when assigned, HandleLog shows the newest captured message there for two
        /// seconds.
        /// </summary>
        public TMP_Text lastError;
        public bool inited = false;

        public void Start()
        {
            init();
        }

        #region Log handling

        /// <summary>
        /// Prints the buffered entries to the console in the same JSON form that SendReportCor
        /// uploads.
        /// </summary>
        [Inspect]
        public void SerialiseTest() {
            Debug.Log(JsonConvert.SerializeObject(logs));
        }

        /// <summary>
        /// One captured log entry; type holds the LogType name, such as Warning, Error or
        /// Exception.
        /// </summary>
        [System.Serializable]
        public class LogMessage {
            public string message;
            public string trace;
            public string type;
        }
        
        [System.Serializable]
        public class Logs:List<LogMessage> {
        }

        Logs logs = new Logs();

        void HandleLog(string logString, string stackTrace, LogType type) {
            // Plain Debug.Log messages are dropped, so the buffer and the label hold only
            // warnings, errors, asserts and exceptions.
            if(type == LogType.Log) return;
            logs.Add(new LogMessage() { message = logString, trace = stackTrace, type = type.ToString() });
            if(lastError != null) {
                // Cancelling the pending reset restarts the two-second timer, so a burst keeps the
                // latest message visible: messages at 0 s and 1.5 s clear the label at 3.5 s, not
                // at 2 s.
                CancelInvoke("ResetLog");
                lastError.text = logString;
                Invoke("ResetLog", 2);
            }
        }

        void ResetLog() {
            if(lastError != null)
                lastError.text = string.Empty;
        }
        #endregion

        public void init()
        {
            if(inited) return;
            settings = SingletonScriptable<DebuggerSettings>.Instance;
            // DontDestroyOnLoad works only on root objects, so the object is detached from any
            // parent first and then survives scene loads.
            gameObject.transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            Application.logMessageReceived += HandleLog;
            connection = login();
            StartCoroutine(connection);
            
            inited = true;
        }

        IEnumerator login()
        {
            // The device name and model are URL-escaped, so one with spaces or ampersands reaches
            // the server unchanged.
            string address = settings.serverAddress + "/debug/login/?version=" + Application.version + "&deviceId=" + SystemInfo.deviceUniqueIdentifier + "&name=" + Uri.EscapeDataString(SystemInfo.deviceName) + "&type=" + Uri.EscapeDataString(SystemInfo.deviceModel);
            CLogger.LogFormat<Debugger>("url: " + address);
            WWW www = new WWW(address);
            yield return www;
            // A transport failure goes to the else branch; here the request arrived, but the
            // server may still report an error inside the JSON.
            if(string.IsNullOrEmpty(www.error)) {
                CLogger.LogFormat<Debugger>("result: {0}", www.text);
                loginInfo = JsonUtility.FromJson<LoginInfo>(www.text);
                // A non-empty error field means the login was rejected; the message is kept as
                // display text and the application quits one second later.
                if(!loginInfo.error.Equals(string.Empty)) {
                    CLogger.LogWarningFormat<Debugger>("Error: {0}", loginInfo.error);
                    textTodisplay = "Error: " + loginInfo.error;
                    Invoke("quit", 1);
                } else {
                    // The first session ping comes 10 s after login, then one every 10 s.
                    InvokeRepeating("sendSessionCheck", 10, 10);
                }
            } else {
                CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
                textTodisplay = "Error: " + www.error;
                Invoke("quit", 1);
            }
        }
        
        /// <summary>
        /// Posts a record with the tester id from the login response, so it expects login to have
        /// succeeded.
        /// </summary>
        public void reportGame(string desc, string data)
        {
            connection = sendRecord(desc, data);
            StartCoroutine(connection);
        }

        public void sendSessionCheck()
        {
            connection = sessionCheck();
            StartCoroutine(connection);
        }

        GUIStyle style = new GUIStyle();
        GUIStyle namestyle = new GUIStyle();

        void resetText()
        {
            textTodisplay = string.Empty;
        }

        #region connectionMethods
        IEnumerator sendRecord(string desc, string data)
        {
            string url = settings.serverAddress + "/debug/report/?testerId=" + loginInfo.tester.id + "&deviceId=" + SystemInfo.deviceUniqueIdentifier + "&versionId=" + Application.version;
            WWWForm form = new WWWForm();
            form.AddField("data", data);
            form.AddField("description", desc);
            WWW www = new WWW(url, form);
            yield return www;
            if(www.error == null) {
                textTodisplay = www.text;
                CLogger.LogFormat<Debugger>(www.text);
                Invoke("resetText", 1);
            } else {
                CLogger.LogFormat<Debugger>("ERROR: " + www.error);
            }
        }

        /// <summary>
        /// A subreport of 0 creates a top-level report; a non-zero value is the id of the report
        /// being replied to, as UIReportDetail sets it. screenshots is the comma-joined id list
        /// from ScreenhotManager.
        /// </summary>
        public void SendReport(string name, string text, string author, int category, int subreport = 0, string screenshots = "") {
            StartCoroutine(SendReportCor(name, text, author, category, subreport, screenshots));
        }
        //Send report to the server
        IEnumerator SendReportCor(string name, string text, string author, int category, int subreport = 0, string screenshots = "") {
            string url = settings.serverAddress + "/debug/report2/";
            WWWForm form = new WWWForm();
            form.AddField("name", name);
            form.AddField("text", text);
            form.AddField("author", author);
            form.AddField("category", category);
            // Logs are sent and cleared once the upload succeeded, so each report carries the
            // entries since the previous report that arrived; with none the field is empty.
            form.AddField("data", logs.Count > 0 ? JsonConvert.SerializeObject(logs) : string.Empty);
            form.AddField("report_id", subreport);
            form.AddField("version", Application.version);
            form.AddField("screenshots", screenshots);

            WWW www = new WWW(url, form);
            yield return www;
            if(www.error == null) {
                logs.Clear();
                textTodisplay = www.text;
                CLogger.LogFormat<Debugger>(www.text);
                Invoke("resetText", 1);
            } else {
                CLogger.LogFormat<Debugger>("ERROR: " + www.error);
            }
        }

        /// <summary>
        /// Callers send status 0 when the local user's name is already among the report's votes and
        /// 1 otherwise, so the same call toggles a vote.
        /// </summary>
        public void VoteForReport(int reportId, string author, int status = 1) {
            StartCoroutine(VoteForReportCor(reportId, author, status));
        }
        //Vote for report
        IEnumerator VoteForReportCor(int reportId, string author, int status = 1) {
            string url = settings.serverAddress + "/debug/vote/";
            WWWForm form = new WWWForm();
            form.AddField("report_id", reportId);
            form.AddField("status", status);
            form.AddField("author", author);
            WWW www = new WWW(url, form);
            yield return www;
            if(www.error == null) {
                textTodisplay = www.text;
                CLogger.LogFormat<Debugger>(www.text);
                Invoke("resetText", 1);
            } else {
                CLogger.LogFormat<Debugger>("ERROR: " + www.error);
            }
        }

        //Gets categories. It calls onSuccess action after categories are downloaded
        public void GetCategories(Action<Categories> onSuccess) {
            StartCoroutine(GetCategoriesCor(onSuccess));
        }
        /// <summary>
        /// On failure onSuccess is never invoked, so callers keep whatever list they already
        /// showed; only the error text is stored.
        /// </summary>
        IEnumerator GetCategoriesCor(Action<Categories> onSuccess) {
            string address = settings.serverAddress + "/debug/categories";
            CLogger.LogFormat<Debugger>("url: " + address);
            WWW www = new WWW(address);
            yield return www;
            if(string.IsNullOrEmpty(www.error)) {
                CLogger.LogFormat<Debugger>("result: {0}", www.text);
                Categories data = JsonUtility.FromJson<Categories>(www.text);
                onSuccess(data);
            } else {
                CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
                textTodisplay = "Error: " + www.error;
            }
        }

        /// <summary>
        /// A subreportsFor of 0 lists the top-level reports of a category; a report id with
        /// category 0 lists the replies to that report, which is how UIReportDetail uses it.
        /// </summary>
        public void GetReports(Action<Reports> onSuccess, int subreportsFor = 0, int category = 0) {
            StartCoroutine(GetReportsCor(onSuccess, subreportsFor, category));
        }
        IEnumerator GetReportsCor(Action<Reports> onSuccess, int subreportsFor = 0, int category = 0) {
            string address = settings.serverAddress + "/debug/reports?subreports=" + subreportsFor + "&category=" + category;
            CLogger.LogFormat<Debugger>("url: " + address);
            WWW www = new WWW(address);
            yield return www;
            if(string.IsNullOrEmpty(www.error)) {
                CLogger.LogFormat<Debugger>("result: {0}", www.text);
                Reports data = JsonUtility.FromJson<Reports>(www.text);
                onSuccess(data);
            } else {
                CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
                textTodisplay = "Error: " + www.error;
            }
        }

        /// <summary>
        /// Pings the server with the tester and device id; only a failure is logged, and the
        /// response body is ignored.
        /// </summary>
        IEnumerator sessionCheck()
        {
            string url = settings.serverAddress + "/debug/session/?testerId=" + loginInfo.tester.id + "&deviceId=" + SystemInfo.deviceUniqueIdentifier;

            WWW www = new WWW(url);
            yield return www;

            if(!string.IsNullOrEmpty(www.error)) {
                CLogger.LogFormat<Debugger>("ERROR: {0}", www.error);
            }
        }

        #endregion

        /// <summary>
        /// afterUpload gets the server's reply text on success and an empty string on failure;
        /// ScreenhotManager keeps only non-empty replies as screenshot ids.
        /// </summary>
        public void SendScreenShot(string namePrefix, Action<string> afterUpload) {
            StartCoroutine(SendScreenShotCor(namePrefix, afterUpload));
        }
        //Take screenshot, convert it to PNG and send it to the server
        IEnumerator SendScreenShotCor(string namePrefix, Action<string> afterUpload) {
            // ReadPixels on the screen needs the frame to be fully rendered, so the capture waits
            // for the end of the frame.
            yield return frameEnd;
            string url = settings.serverAddress + "/debug/screenshot";

            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

            // Read screen contents into the texture
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            byte[] bytes = tex.EncodeToPNG();
            // Textures hold native memory that the garbage collector does not free, so the texture
            // is destroyed as soon as the PNG bytes exist.
            Destroy(tex);
            WWWForm form = new WWWForm();
            form.AddField("frameCount", Time.frameCount.ToString());
            form.AddBinaryData("screenshot", bytes, "screenShot.png", "image/png");
            form.AddField("name", namePrefix);
            WWW w = new WWW(url, form);

            yield return w;
            if(!string.IsNullOrEmpty(w.error)) {
                print(w.error);
                afterUpload(string.Empty);
            } else {
                print("Finished Uploading Screenshot");
                afterUpload(w.text);
                // On web builds this calls the hosting page's JavaScript function named debug with
                // the message.
                Application.ExternalCall("debug", "Finished Uploading Screenshot");
            }
        }



        public void quit()
        {
            textTodisplay = string.Empty;
            Application.Quit();
        }

        WaitForEndOfFrame frameEnd = new WaitForEndOfFrame();
    }
}
