/*
 * Base for scene objects that SceneSet shows and hides when switching scenes.
 */
using UnityEngine;

public abstract class ScenePart : MonoBehaviour {
    public abstract void show();
    public abstract void hide();
}
