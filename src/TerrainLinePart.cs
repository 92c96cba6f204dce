/*
 * Holds the front, back and top meshes of one part of a terrain line together with its position,
 * its height and the PartHandler it came from.
 */
using UnityEngine;

public class TerrainLinePart {

    public Mesh front, back, top;

    public int position, height;

    public PartHandler source;

    public TerrainLinePart(PartHandler source, int position, int height, Mesh front, Mesh back, Mesh top) {
        this.front = front;
        this.back = back;
        this.top = top;
        this.source = source;
        this.position = position;
        this.height = height;
    }

}
