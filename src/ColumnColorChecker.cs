/*
 * Gives a color from the handler peeked for this object's column step. returnColorId chooses
 * between the mesh's first vertex color and the scene's cube color for its rotation; defaultColor
 * is used when there is no handler.
 */
using UnityEngine;


public class ColumnColorChecker : SoundEffectHandler.ColorSetter {
	
	public bool returnColorId = false;
	public Color defaultColor = Color.white;

	public override Color GetColor() {
		PartHandler handler = ActiveColumns.getInstance().lastStayHandlers[CollisionResolver.getStep(transform.position)].Peek();
		if (handler != null) {
			return returnColorId ? (Color)handler.part.meshes[handler.rotation].colors[0] : SceneSet.Instance.actualScene.cubeColors[handler.rotation]; 
		} else {
			return defaultColor;
		}
	}
}
