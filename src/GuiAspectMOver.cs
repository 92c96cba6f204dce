/*
 * On start, offsets the transform once by move if the main camera's aspect is below (Less) or
 * above (More) aspect.
 */
using UnityEngine;

public class GuiAspectMOver : MonoBehaviour {

	public float aspect;
	public Type type;
	public Vector3 move;

	public enum Type {
		Less,
		More,
	}

	public void Start () {
		if (type == Type.Less) {
			if (Camera.main.aspect < aspect) {
				transform.position += move;
			}
		} else {
			if (Camera.main.aspect > aspect) {
				transform.position += move;
			}
		}
	}
}
