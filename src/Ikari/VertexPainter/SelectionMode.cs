/*
 * Whether painting applies to all objects or only selected ones.
 */
using UnityEngine;

namespace Ikari.VertexPainter {
	public enum SelectionMode{All,Selected}
}
