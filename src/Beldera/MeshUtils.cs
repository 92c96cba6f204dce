/*
 * Mesh helpers. One writes per-vertex colours, optionally with alpha graded by vertex height. One
 * makes a random colour whose channels are each 0 or 1. One bakes a Transform's local scale into
 * its mesh vertices, then resets the scale to one.
 */
using UnityEngine;

namespace Beldera {
    public class MeshUtils {
        /// <summary>
        /// Changes the given mesh in place and returns that same instance. With the gradient
        /// option, alpha is InverseLerp(gradientMapping.x, gradientMapping.y, vertex y), clamped to
        /// 0..1. For example, a mapping of (0,2) gives a vertex at y=1 an alpha of 0.5.
        /// </summary>
        public static Mesh SetVertexColor(Mesh mesh,Color color, bool graidentByHeight = false,Vector2 gradientMapping =new Vector2()) {
            var count = mesh.vertexCount;
            Color[] colors = new Color[count];

            if (!graidentByHeight) {
                for (int i = 0; i < count; i++) {
                    colors[i] = color;
                } 
            } else {
                for (int i = 0; i < count; i++) {
                    colors[i] = new Color(color.r, color.g, color.b, Mathf.InverseLerp(gradientMapping.x, gradientMapping.y, mesh.vertices[i].y));
                }       
            }
            mesh.colors = colors;
            return mesh;
        }

        public static Color GetRandomZeroOneColor()
        {
            // The integer Random.Range excludes its maximum, so each channel is 0 or 1. The
            // three-argument Color leaves alpha at 1.
            return new Color(Random.Range(0, 2), Random.Range(0, 2), Random.Range(0, 2));
        }

        public static void BakeScaleToFilter(Transform transform)
        {
            var filter = transform.gameObject.GetComponent<MeshFilter>();
            if (filter == null)
            {
                Debug.LogErrorFormat("Object {0} doesn't have mesh filter to scale", transform);
                return;
            }

            // In Unity, reading filter.mesh gives this renderer its own mesh instance, so the
            // baking does not touch a mesh shared with other objects.
            var mesh = filter.mesh;
            var scale = transform.localScale;

            Vector3[] vertices = mesh.vertices;
            // This check runs before any vertex is changed. Because of that, a zero axis leaves
            // both the mesh and the transform untouched.
            if (Mathf.Approximately(0f, scale.x) || Mathf.Approximately(0f, scale.y) || Mathf.Approximately(0f, scale.z))
            {
                Debug.LogWarning("One of coordinate is zero, scaling by zero is not allowed.");
                return;
            }
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = Vector3.Scale(vertices[i], scale);
            }
            mesh.vertices = vertices;
            mesh.RecalculateBounds();
            filter.sharedMesh = mesh;

            // Children's local positions are multiplied by the old scale, so they keep their world
            // positions once the parent scale becomes one.
            for (int c = 0; c < transform.childCount; c++)
                transform.GetChild(c).localPosition = Vector3.Scale(transform.GetChild(c).localPosition, scale);
            transform.localScale = Vector3.one;

            PridaVia.CLogger.Log("Mesh scale baked");
        }
    }
}
