/*
 * One bonus row. hovered shows a white overlay at alpha 0.2 or hides it, and Update moves the plus
 * icon's uniform scale toward plusSize by 10 units per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectBonus : MonoBehaviour {
    public Image hover;
    public Text levelName;
    public Text count;
    public Button addBtn;
    public Transform plus;
    public int id;

    private bool _hovered = false;
    public float plusSize = 1;

    // Use this for initialization
	void Start () {
        Color c = Color.white;
        c.a = 0;
        hover.color = c;
        // Clears the overlay, then reapplies the stored hovered value, so a hover set before Start
        // stays visible.
        hovered = _hovered;
    }
	
	// Update is called once per frame
	void Update () {
        if (plus.localScale.x != plusSize) {
            float newSize = Mathf.MoveTowards(plus.localScale.x, plusSize, Time.deltaTime * 10);
            plus.localScale = new Vector3(newSize, newSize, newSize);
        }
    }

    public bool hovered {
        get {
            return _hovered;
        }
        set {
            _hovered = value;
            Color c = Color.white;
            c.a = hovered ? .2f : 0f;
            hover.color = c;
        }
    }
}
