/*
 * Loads the image at a report's screenshot URL into the destination Image through the shared
 * Connection loader.
 */
using UnityEngine;
using UnityEngine.UI;
using Beldera.Gameserver;

namespace Beldera.Gameserver.Debugger {
    public class ScreenshotViewer : MonoBehaviour {
        public Image destination;

        public void ShowScreenshot(string url) {
            Connection.Instance.LoadImage(url, destination);
        }
    }
}
