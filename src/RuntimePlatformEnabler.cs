/*
 * On Awake, activates the listed GameObjects and enables the listed behaviours when
 * ApplicationUtil.TargetPlatform equals the chosen platform; otherwise it deactivates and disables
 * them.
 */
using UnityEngine;

using Beldera.Common;

public class RuntimePlatformEnabler : MonoBehaviour
{
    public RuntimePlatform platform;
    public GameObject[] objects;
    public MonoBehaviour[] behaviours;

    public void Awake()
    {
        var enabled = ApplicationUtil.TargetPlatform == platform;
        foreach (var item in objects)
        {
            item.SetActive(enabled);
        }
        foreach (var item in behaviours)
        {
            item.enabled = enabled;
        }
    }
}
