/*
 * Each frame, eases a ScrollRect toward whatever RectTransform was last assigned to selected,
 * bringing it inside the viewport on the enabled axes. Setting selected starts the animation, and
 * the animation stops once the normalized position is within 0.01 of the target.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(ScrollRect))]
public class ScrollRectEnsureVisible : MonoBehaviour {

    public bool horizontal;
    public bool vertical;

    private ScrollRect m_ScrollRect;
    private RectTransform m_RectTransform;
    private RectTransform m_ContentRectTransform;
    private RectTransform m_SelectedRectTransform;

    private RectTransform _selected;
    private Vector3[] selectedCords;
    private Vector3[] rectCords;
    private Vector3[] contentCords;

    private bool animate;

    public float scrollSpeed = 10;

    void Awake() {
        //init
        m_ScrollRect = GetComponent<ScrollRect>();
        m_RectTransform = GetComponent<RectTransform>();
        m_ContentRectTransform = m_ScrollRect.content;
        // GetWorldCorners fills four corners, where index 0 is bottom-left and index 2 is
        // top-right.
        selectedCords = new Vector3[] { Vector3.zero,Vector3.zero, Vector3.zero, Vector3.zero };
        rectCords = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
        contentCords = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    }

    void Update() {
        UpdateScrollToSelected();
    }

    public RectTransform selected{
        get { return _selected; }
        set
        {
            _selected = value;
            animate = true;
        }
    }

    void UpdateScrollToSelected()
    {
        // A missing or inactive item pauses scrolling without clearing animate, so scrolling
        // resumes once the item is active again.
        if (selected == null || selected.gameObject.activeSelf == false) return;
        
        if (animate) {
            selected.GetWorldCorners(selectedCords);
            m_RectTransform.GetWorldCorners(rectCords);
            m_ContentRectTransform.GetWorldCorners(contentCords);

            Vector3 contentSize = contentCords[2] - contentCords[0];
            Vector2 newPos = m_ScrollRect.normalizedPosition;

            if (horizontal && selectedCords[0].x < rectCords[0].x) {
                // The target is the item's edge as a fraction of the content span. For example, if
                // the content spans x=0 to 1000 and the item's left edge is at 250, newPos.x
                // becomes 0.25.
                newPos.x = (selectedCords[0].x - contentCords[0].x) / contentSize.x;
            }
            // Checked after the left edge, so an item that overflows both sides ends up aligned by
            // its right edge.
            if (horizontal && selectedCords[2].x > rectCords[2].x) 
            {
                newPos.x = (selectedCords[2].x - contentCords[0].x) / contentSize.x;
            }
            if (vertical && selectedCords[0].y < rectCords[0].y) {
                newPos.y = (selectedCords[0].y - contentCords[0].y) / contentSize.y;
            }
            if (vertical && selectedCords[2].y > rectCords[2].y) {
                newPos.y = (selectedCords[2].y - contentCords[0].y) / contentSize.y;
            }

            // Moves a scrollSpeed*deltaTime share of the remaining gap, which is about a sixth per
            // frame at speed 10 and 60 fps.
            m_ScrollRect.normalizedPosition = Vector2.Lerp(m_ScrollRect.normalizedPosition, newPos, scrollSpeed * Time.deltaTime);
            if (Vector2.Distance(m_ScrollRect.normalizedPosition, newPos) < 0.01f) {
                animate = false;
            }
        }
    }
}
