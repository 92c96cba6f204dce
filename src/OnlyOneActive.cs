/*
 * Keeps at most one enabled component per group name, tracked in a static dictionary shared by all
 * instances. Enabling claims the group's entry and disabling frees it only if this component holds
 * it. When a group is already held, aggressive mode deactivates the holder, while normal mode
 * makes the newcomer deactivate itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlyOneActive : MonoBehaviour
{
    public bool agresiveMode = false;
    public string groupName = string.Empty;
    public static readonly Dictionary<string, OnlyOneActive> activeGroups = new Dictionary<string, OnlyOneActive>();

    public static bool IsActive(string group)
    {
        return activeGroups.ContainsKey(group);
    }

    
    public void OnEnable()
    {
        if (activeGroups.ContainsKey(groupName))
        {
            if (agresiveMode)
            {
                // Deactivating the holder runs its OnDisable at once, which removes its entry, so
                // the Add below does not meet an existing key.
                activeGroups[groupName].gameObject.SetActive(false);
            }    
            else if (activeGroups[groupName] != this)
            {
                gameObject.SetActive(false);
                return;
            }
        }    

        activeGroups.Add(groupName, this);
    }

    public void OnDisable()
    {
        if (activeGroups.ContainsKey(groupName) && activeGroups[groupName] == this)
        {
            activeGroups.Remove(groupName);
        }
    }

}
