using System.Collections.Generic;
using UnityEngine;
using Beldera.JSONBase;

/// <summary>
/// Names of the runner's animator states, by hash: the runner's own states, the trick states and the states
/// listed in stateNames (the scene's).
/// </summary>
public class AnimatorStateSniffer : Singleton<AnimatorStateSniffer, DestroyOnLoad>
{
    public List<string> stateNames = new List<string>();
    public Dictionary<int, string> hash2name = new Dictionary<int, string>();

    void Awake()
    {
        add(MotionControl.IdleState);
        add(MotionControl.RunState);
        add(MotionControl.FallState);
        add(MotionControl.DieState);
        foreach (TrickInfo trick in JSONBaseManager.getDatabase<TrickInfo>().data.Values)
            add(trick.stateName);
        foreach (string name in stateNames.ToArray())
            hash2name[Animator.StringToHash(name)] = name;
    }

    void add(string name)
    {
        if (!string.IsNullOrEmpty(name) && !stateNames.Contains(name))
            stateNames.Add(name);
    }
}
