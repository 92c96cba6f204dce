/*
 * Controls the rendering width while keeping the native aspect ratio, and stores the chosen width
 * and an auto flag in PlayerPrefs. On Awake it either scales down by screen DPI or reapplies the
 * saved width. Two real-time seconds later it syncs the slider range, the slider value and the
 * label to the actual screen size.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Beldera;

public class ResolutionSetter : MonoBehaviour
{
    public int minResolution = 480;
    public float targetDPI;
    /// <summary>
    /// Static, and captured only on the first Awake while its width is still zero, so later
    /// instances keep the original native size even after the resolution has been lowered.
    /// </summary>
    public static Resolution nativeResolution;

    public TMP_Text resolutionViewer;
    public Slider slider;

    public bool AutoResolution
    {
        get { return PlayerPrefs.GetInt("resolution.auto", 1) == 1; }
        set { PlayerPrefs.SetInt("resolution.auto", value ? 1 : 0); }
    }
    public int Resolution
    {
        // Defaults to the native width when nothing has been saved.
        get { return PlayerPrefs.GetInt("resolution.width", nativeResolution.width); }
        set { PlayerPrefs.SetInt("resolution.width", value); }
    }

    void Awake()
    {
        if (nativeResolution.width == 0)
        {
            nativeResolution = Screen.currentResolution;
        }

        if (AutoResolution)
        {
            SetAutoByDPI();
        }
        else if (slider != null)
        {
            // The saved width is reapplied only when a slider is assigned.
            SetResolution(Resolution, false);
        }

        Invoker.InvokeDelayed(() =>
        {
            if (slider != null)
            {
                slider.maxValue = nativeResolution.width;
                slider.minValue = minResolution;
                slider.value = Screen.width;

                if (resolutionViewer != null)
                {
                    resolutionViewer.text = Screen.width + "x" + Screen.height;
                }
            }
        }, 2, TimeType.RealTime);
    }

    public void SetAutoByDPI()
    {
        // With Screen.dpi 480 and targetDPI 300, diff is 1.6, so a native width of 1440 becomes
        // 900; a ratio of 1.3 or less leaves the resolution unchanged.
        float diff = Screen.dpi / targetDPI;
        if (diff > 1.3f)
        {
            SetResolution((int)(nativeResolution.width / diff), true);
        }
    }

    public void SaveResolution(float resolution)
    {
        // Slider values within 50 pixels of native snap to the native width; this only saves the
        // value, and UpdateBySave applies it.
        if (Mathf.Abs(nativeResolution.width - resolution) < 50)
        {
            resolution = nativeResolution.width;
        }

        Resolution = (int)(resolution);
    }


    public void UpdateBySave()
    {
        SetResolution(Resolution, false);
    }

    public void SetResolution(float width)
    {
        SetResolution((int)width, false);
    }

    public void SetResolution(int width, bool auto)
    {
        if (width < minResolution) width = minResolution;

        Resolution = width;
        // The height follows the native aspect ratio: width 900 on a 1440x2560 native screen gives
        // (int)(900 / 1440 * 2560) = 1600.
        Screen.SetResolution(width, (int)((float)width / nativeResolution.width * nativeResolution.height), true);
        Invoker.InvokeDelayed(() =>
        {
            if (resolutionViewer != null)
            {
                resolutionViewer.text = Screen.width + "x" + Screen.height;
            }
        }, 0.5f, TimeType.RealTime);

        // Manual calls pass false, so the next Awake reapplies the saved width instead of the DPI
        // rule.
        AutoResolution = auto;
    }
}
