/*
 * Compares a remote integer version against the app's own and, if the remote one is higher and the
 * device is on a local area network, shows a dialog that opens the platform's store link. The
 * check runs only for the first value assigned to RemoteVersion.
 */
using UnityEngine;

public class CheckForUpdate : MonoBehaviour
{
    public string appStoreLink = string.Empty;
    public string playStoreLink = string.Empty;

    bool check = false;

    public int RemoteVersion
    {
        set
        {
            Debug.Log("remote version " + value);
            if (!check)
            {
                CheckForUpdateVersion(value);
            }
            
            check = true;
        }
    }

    public void CheckForUpdateVersion(int version)
    {
        int current = Beldera.Common.ApplicationUtil.IntVersion();
        if (version == 0)
        {
            Debug.Log("no newer version available.");
            return;
        }

        if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            Debug.Log("not on wifi.");
            return;
        }

        // Remote 12 over current 11 shows the dialog; equal versions, or no ConfirmationManager
        // instance, fall through to the log.
        if (version > current && Confirmator.ConfirmationManager.instance != null)
        {        
            Confirmator.ConfirmationManager.instance.Confirm("Update available", "There is new version of Tetrun available. Please update.", "Later", "Update", () => {
                // Android opens playStoreLink; any other platform opens appStoreLink.
                Application.OpenURL(Beldera.Common.ApplicationUtil.TargetPlatform == RuntimePlatform.Android ? playStoreLink : appStoreLink);
            }, () => {
            });
        }
        else
        {
            Debug.Log("local newer version " + current + " than " + version);
        }
    }
}
