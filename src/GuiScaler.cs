/*
 * Chooses a CanvasScaler reference resolution from the physical screen diagonal. The diagonal in
 * inches is mapped to a 0 to 1 fraction between the phone and tablet sizes, and that fraction
 * blends the two reference dimension vectors. OnEnable caches the scaler before the first
 * calculation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AdvancedInspector;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasScaler))]
public class GuiScaler : MonoBehaviour{
    private CanvasScaler cs;

    public float debugScale = 1;

    // Phone Size
    public float minScreenSize = 4;

    // Tablet Size
    public float maxScreenSize = 7;

    public Vector2 minReferenceDimensions = new Vector2(720, 1280);

    public Vector2 maxReferenceDimensions = new Vector2(1080, 920);
    /// <summary>
    /// Starting at (-1, -1) makes the first call always differ, so the resolution is assigned at
    /// least once.
    /// </summary>
    Vector2 lastResolution = new Vector2(-1, -1);

    public void CalculateScale()
    {

        // InverseLerp clamps the fraction, so 3 inches gives 0, 10 gives 1 and 5.5 gives 0.5.
        float targetAspect = Mathf.InverseLerp(minScreenSize, maxScreenSize, ScreenInch());

        //Debug
        if (Application.isEditor)
            targetAspect *= debugScale;
        

        // Lerp also clamps its fraction, so a large debugScale stops at the maximum dimensions; at
        // 0.5 the result is (900, 1100).
        var resolution = Vector2.Lerp(minReferenceDimensions, maxReferenceDimensions, targetAspect);

        //Only apply the resolution if it is somehow different.
        if (!Mathf.Approximately(resolution.x, lastResolution.x) || !Mathf.Approximately(resolution.y, lastResolution.y))
            cs.referenceResolution = resolution;

        lastResolution = resolution;
    }

    public float ScreenInch()
    {
        var width2 = Screen.width * Screen.width;
        var height2 = Screen.height * Screen.height;
        float screenInch = (width2 + height2);
        screenInch       = Mathf.Sqrt(screenInch);
        // The diagonal in pixels divided by dots per inch gives inches.
        screenInch /= Screen.dpi;
        return screenInch;
    }

    [Inspect]
    public void SetAllScalers()
    {
        var currentDebugScale = debugScale;
        // Copies this component's debugScale to every active GuiScaler found.
        var allScalers = GameObject.FindObjectsOfType<GuiScaler>();

        if (allScalers != null)
            foreach (var uiScaler in allScalers)
                uiScaler.debugScale = currentDebugScale;
    }

    private void OnEnable()
    {
        cs = GetComponent<CanvasScaler>();
        CalculateScale();
    }
}
