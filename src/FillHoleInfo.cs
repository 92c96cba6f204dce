/*
 * Plain value pair carrying an integer size and position.
 */
using UnityEngine;

public struct FillHoleInfo
{
    public int size;
    public int position;

    public FillHoleInfo(int size, int position)
    {
        this.size = size;
        this.position = position;
    }
}
