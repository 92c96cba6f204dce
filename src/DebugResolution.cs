/*
 * Debug overlay that survives scene loads, with buttons for three resolutions and labels for the
 * screen, camera, dpi and scale values.
 */
using UnityEngine;

public class DebugResolution : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this);
    }

    public void setResolution(int width, int height)
    {
        // Records the widest screen width seen before switching; in portrait the two sizes are
        // swapped so the longer side follows the current orientation.
        PlayerPrefs.SetInt("width", Mathf.Max(PlayerPrefs.GetInt("width", 0), Screen.width));
        PlayerPrefs.Save();
        if (Screen.width > Screen.height)
            Screen.SetResolution(width, height, true, 60);
        else
            Screen.SetResolution(height, width, true, 60);
        Camera mainCam = Camera.main;
        if (mainCam != null)
        {
            // Turning the main camera's object off and on reruns its disable and enable handlers
            // after the switch.
            mainCam.gameObject.SetActive(false);
            mainCam.gameObject.SetActive(true);
        }
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(10, 10, 200, 50), "640x360"))
        {
            setResolution(640, 360);
        }
        if (GUI.Button(new Rect(10, 60, 200, 50), "1280x720"))
        {
            setResolution(1280, 720);
        }
        if (GUI.Button(new Rect(10, 110, 200, 50), "1920x1080"))
        {
            setResolution(1920, 1080);
        }
        GUI.Label(new Rect(10, 160, 200, 50), Screen.currentResolution.width + "resolution");
        GUI.Label(new Rect(10, 210, 200, 50), Screen.width + " screen");
        GUI.Label(new Rect(10, 260, 200, 50), Camera.main.pixelWidth + " camera");
        GUI.Label(new Rect(10, 310, 200, 50), Screen.dpi + " dpi");
        GUI.Label(new Rect(10, 400, 200, 20), PlayerPrefs.GetInt("width", 0) + " prefs");
        var w = Mathf.Max(PlayerPrefs.GetInt("width", 0), Screen.width);
        // Current width over the widest recorded one: 1280 against 1920 shows about 0.667.
        GUI.Label(new Rect(10, 450, 200, 20), ((float)Screen.width/w) + " scale");
    }
}
