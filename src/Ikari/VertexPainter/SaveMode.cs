/*
 * Save targets for painted data: the instance or an asset.
 */
using UnityEngine;

namespace Ikari.VertexPainter {
	public enum SaveMode{Instance,Asset}
}
