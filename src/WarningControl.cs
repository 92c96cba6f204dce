/*
 * Creates one warning per circle step, each rotated angleStep times its index and parked at height
 * 100. Each is given the terrain generator and its index. The static array lets any code trigger
 * the warning for a step through setWarning without holding a reference.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class WarningControl : MonoBehaviour
{
    public static PartWarning[] warnings;
    public GameObject warningPrefab;
    private void Awake()
    {
        // The array is sized by circleSteps, so valid indices are 0 to circleSteps - 1.
        WarningControl.warnings = new PartWarning[Level.Instance.circleSteps];
        TerrainGenerator terrainGenerator = FindObjectOfType<TerrainGenerator>();
        for (int i = 0; i < Level.Instance.circleSteps; i++)
        {
            Quaternion warningRotation = Quaternion.identity;
            warningRotation.eulerAngles = new Vector3(0, Level.Instance.angleStep * i, 0);
            GameObject warning = Instantiate(warningPrefab, Vector3.zero, warningRotation);
            warning.transform.parent = this.transform;
			// Position is set after parenting, so the world height 100 applies regardless of this
			// object's transform.
			warning.transform.position = new Vector3(0, 100, 0);
            warnings[i] = warning.GetComponent<PartWarning>();
            warnings[i].terrainGenerator = terrainGenerator;
			warnings[i].id = i;
        }
    }

    /// <summary>
    /// Position must be within 0..circleSteps-1; calls before Awake are ignored.
    /// </summary>
    public static void setWarning(int position)
    {
        if(WarningControl.warnings != null) WarningControl.warnings[position].play();
    }
    void Update()
    {
    }
}
