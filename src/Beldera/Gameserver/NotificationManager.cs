/*
 * Sends a push message to another player by running the server script "sendPush" with the
 * recipient, message and title.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Beldera.Gameserver
{
    // Push notifications to other players, sent by the server's "sendPush" script.
    public class NotificationManager : Singleton<NotificationManager>
    {
        public void SendNotification(string playFabId, string message, string title)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "sendPush",
                FunctionParameter = new Dictionary<string, object> { { "recipient", playFabId }, { "message", message }, { "title", title } }
            };
            PlayFabClientAPI.ExecuteCloudScript(request, result =>
            {
                // Two failure paths: the script ran but reported an error, or the call itself
                // failed. Both are only logged, and the caller is never told.
                if (result.Error != null)
                    PridaVia.CLogger.LogWarningFormat("#gameserver# push to {0} failed: {1}", playFabId, result.Error.Message);
            }, error => PridaVia.CLogger.LogWarningFormat("#gameserver# push to {0} failed: {1}", playFabId, error.ErrorMessage));
        }
    }
}
