using System.Collections.Generic;
using UnityEngine;
using Beldera.JSONBase;

/// <summary>
/// Shows a trick on its own runner: the terrain under it (column heights read from the digits of a pattern)
/// and the trick's animator state.
/// </summary>
public class TrickPreview : MonoBehaviour
{
    public Animator runner;
    public string trickName;
    public int[] terrain = new int[0];

    /// <summary>
    /// Column heights from the digits of a pattern, e.g. "=0=0>1" gives 0, 0, 1.
    /// </summary>
    public int[] getTerrainFromString(string pattern)
    {
        if (string.IsNullOrEmpty(pattern))
            return new int[0];
        List<int> heights = new List<int>();
        foreach (char c in pattern)
        {
            if (char.IsDigit(c))
                heights.Add(c - '0');
        }
        return heights.ToArray();
    }

    public void previewTrick(string name, int[] terrain)
    {
        trickName = name;
        this.terrain = terrain;
        gameObject.SetActive(true);
        TrickInfo trick = TrickInfo.GetByName(name);
        if (runner != null && trick != null)
            runner.Play(trick.stateName);
    }
}
