// Stand-in for UnityEngine.UI.ScrollRect (written from the game's calls): the normalized position is kept as a value,
// changing it shifts the content by that fraction of its scrollable size, and a drag moves it with the pointer.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] Vector2 m_Position = new Vector2(0f, 1f);

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;

        public Vector2 normalizedPosition
        {
            // The position is returned as it was last set, not read back from where the content
            // lies as in Unity, so moving the content directly leaves this value unchanged.
            get { return m_Position; }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_Position.x; }
            set
            {
                float shift = (value - m_Position.x) * Scrollable(true);
                m_Position = new Vector2(value, m_Position.y);
                if (shift != 0f) content.anchoredPosition = new Vector2(content.anchoredPosition.x - shift, content.anchoredPosition.y);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Position.y; }
            set
            {
                float shift = (value - m_Position.y) * Scrollable(false);
                m_Position = new Vector2(m_Position.x, value);
                if (shift != 0f) content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y - shift);
            }
        }

        float Scrollable(bool x)
        {
            if (content == null) return 0f;
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            if (view == null) return 0f;
            float size = x ? content.rect.width - view.rect.width : content.rect.height - view.rect.height;
            return size > 0f ? size : 0f;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>
        /// There is no inertia, elasticity or movement type: each drag delta moves the position
        /// directly, clamped to 0..1.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            float w = Scrollable(true), h = Scrollable(false);
            if (horizontal && w > 0f) horizontalNormalizedPosition = Mathf.Clamp01(m_Position.x - eventData.delta.x / w);
            if (vertical && h > 0f) verticalNormalizedPosition = Mathf.Clamp01(m_Position.y - eventData.delta.y / h);
        }
    }
}
