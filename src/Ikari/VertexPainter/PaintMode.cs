/*
 * Painting modes for the vertex painter: brush or bucket.
 */
using UnityEngine;

namespace Ikari.VertexPainter {
	public enum PaintMode{Brush,Bucket}
}
