using System;
using System.Collections.Generic;
using UnityEngine;
using SVGImporter;

namespace Beldera.UI
{
    /// <summary>
    /// A vertical list whose rows are copies of an item template. Add fills a row by argument order
    /// and type: strings go to the texts (translated), sprites to the images, SVG assets to the
    /// SVG images, colours to the coloured graphics and actions to the buttons; a null fills nothing.
    /// </summary>
    public class UIListViewer : MonoBehaviour
    {
        public UIListItem itemTemplate;
        public RectTransform content;
        public float spacing;

        List<UIListItem> items = new List<UIListItem>();
        float filled;

        public void Empty()
        {
            foreach (UIListItem item in items)
            {
                if (item != null)
                    Destroy(item.gameObject);
            }
            items.Clear();
            filled = 0;
        }

        /// <summary>
        /// Sets the content's height to the rows it holds, so the scroll view can reach them all.
        /// </summary>
        public void AutoResize()
        {
            content.sizeDelta = new Vector2(content.sizeDelta.x, filled);
        }

        /// <summary>
        /// Adds a copy of a special row, such as a divider, as it is.
        /// </summary>
        public UIListItem AddWithSpecialItem(UIListItem template)
        {
            UIListItem item = Instantiate(template.gameObject, content).GetComponent<UIListItem>();
            item.gameObject.SetActive(true);
            RectTransform rt = (RectTransform)item.transform;
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -filled);
            filled += rt.rect.height + spacing;
            items.Add(item);
            return item;
        }

        /// <summary>
        /// The first row whose text in the column contains the text, or null.
        /// </summary>
        public UIListItem GetItemContains(string text, int column)
        {
            foreach (UIListItem item in items)
            {
                if (item != null && column < item.texts.Length && item.texts[column].text.Contains(text))
                    return item;
            }
            return null;
        }

        public UIListItem Add(string text, Action action)
        {
            return Add(new object[] { text, action });
        }

        public UIListItem Add(string text1, string text2, Action action)
        {
            return Add(new object[] { text1, text2, action });
        }

        public UIListItem Add(string text1, string text2, SVGAsset icon)
        {
            return Add(new object[] { text1, text2, icon });
        }

        public UIListItem Add(string text1, string text2, SVGAsset icon, Color color)
        {
            return Add(new object[] { text1, text2, icon, color });
        }

        public UIListItem Add(string text1, string text2, Action action, string text3, Color color)
        {
            return Add(new object[] { text1, text2, action, text3, color });
        }

        public UIListItem Add(string text1, string text2, string text3, Color color, Action action1, Action action2)
        {
            return Add(new object[] { text1, text2, text3, color, action1, action2 });
        }

        public UIListItem Add(params object[] values)
        {
            UIListItem item = AddWithSpecialItem(itemTemplate);
            // The first text names the row.
            item.name = values.Length > 0 && values[0] is string ? (string)values[0] : itemTemplate.name;
            int text = 0, image = 0, svg = 0, color = 0, button = 0;
            foreach (object value in values)
            {
                if (value is string)
                    item.texts[text++].SetTranslatedText((string)value);
                else if (value is Sprite)
                    item.images[image++].sprite = (Sprite)value;
                else if (value is SVGAsset)
                    item.svgImages[svg++].vectorGraphics = (SVGAsset)value;
                else if (value is Color)
                    item.colors[color++].color = (Color)value;
                else if (value is Action)
                    item.buttons[button++].onClick.AddListener(new UnityEngine.Events.UnityAction((Action)value));
            }
            return item;
        }
    }
}
