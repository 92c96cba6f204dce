using System.Collections;
using UnityEngine;

/// <summary>
/// Builds the complete row added under the tower, once the ground has made room for it.
/// </summary>
public class LineAdder : Singleton<LineAdder, DestroyOnLoad>
{
    public GameObject linePrefab;
    public int linesAdded;

    public void addLineDelayled(int line, float delay)
    {
        StartCoroutine(addLine(line, delay));
    }

    IEnumerator addLine(int line, float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject row = linePrefab != null ? Instantiate(linePrefab) : new GameObject();
        row.name = "line " + line;
        row.transform.SetParent(transform, false);
        row.transform.position = Vector3.up * (line - Level.Instance.terrain.fakeFloorCount - 1) * Level.Instance.blockHeight;
        linesAdded++;
    }
}
