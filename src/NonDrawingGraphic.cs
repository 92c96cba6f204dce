using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Graphic Object which does not draw anything
/// </summary>
public class NonDrawingGraphic : Graphic {

	/// <summary>
	/// Don'tdrawing
	/// </summary>
	public override void SetMaterialDirty() { return; }
	/// <summary>
	/// Don't drawing
	/// </summary>
	public override void SetVerticesDirty() { return; }

	/// <summary>
	/// Don't drawing
	/// </summary>
	protected override void OnPopulateMesh(VertexHelper vh) {
		// Clearing the helper emits no vertices.
		vh.Clear();
		return;
	}
}
