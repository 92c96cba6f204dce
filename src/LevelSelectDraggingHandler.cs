/*
 * Reports drags on the level strip to the first LevelSelect found. While a drag lasts it sets
 * dragging so LevelSelect blends colours, and at the end a fast enough horizontal swipe becomes
 * showNext or showPrev.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LevelSelectDraggingHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler {
    private LevelSelect ls;
    public Vector2 start;
    public Vector2 end;
    public Vector2 direction;
    private float startTime;
    private float deltaTime;
	// Use this for initialization
	void Start () {
        ls = FindObjectOfType<LevelSelect>();
	}

    public void OnBeginDrag(PointerEventData data) {
        Debug.Log("Started dragging " + this.name + "!");
        ls.dragging = true;
        start = data.position;
        startTime = Time.timeSinceLevelLoad;
    }

    public void OnEndDrag(PointerEventData data) {
        Debug.Log("Stopped dragging " + this.name + "!");
        ls.dragging = false;
        end = data.position;
        resolveDirection();
        // Only a clamped value of exactly -1 or 1 changes level. After a weaker swipe LevelSelect
        // eases back to the current card.
        if (direction.x == -1) ls.showNext();
        if (direction.x == 1) ls.showPrev();
    }

    public Vector2 resolveDirection() {
        // Drag seconds times 3, clamped to 0..1, so drags of a third of a second or longer count
        // fully. The travel as a fraction of the screen is scaled by 2 over this value. For
        // example, a leftward quarter-width swipe in 0.1 s gives 2/0.3 times -0.25, about -1.67,
        // clamped to -1, which shows the next level.
        deltaTime = Mathf.Clamp01((Time.timeSinceLevelLoad - startTime) * 3);
        direction = end - start;
        direction.x = Mathf.Clamp(2f / deltaTime * direction.x / Screen.width, -1, 1);
        direction.y = Mathf.Clamp(2f / deltaTime * direction.y / Screen.height, -1, 1);
        return direction;
    }

	// Update is called once per frame
	void Update () {
		
	}
}
