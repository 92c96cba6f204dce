using UnityEngine;

/// <summary>
/// Bakes a texture into the vertex colours of the meshes, read at each vertex's uv.
/// </summary>
public class TextureToVertexColor : MonoBehaviour
{
    public Texture2D texture;
    public MeshFilter[] targets;

    public void Bake()
    {
        foreach (MeshFilter filter in targets)
        {
            Mesh mesh = filter.mesh;
            Vector2[] uv = mesh.uv;
            Color[] colors = new Color[uv.Length];
            for (int i = 0; i < uv.Length; i++)
                colors[i] = texture.GetPixel(Mathf.RoundToInt(uv[i].x * (texture.width - 1)), Mathf.RoundToInt(uv[i].y * (texture.height - 1)));
            mesh.colors = colors;
        }
    }
}
