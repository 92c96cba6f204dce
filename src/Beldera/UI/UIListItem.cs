using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SVGImporter;

namespace Beldera.UI
{
    /// <summary>
    /// One row of a UIListViewer: the parts that Add fills, each kind in its own order.
    /// </summary>
    public class UIListItem : MonoBehaviour
    {
        public TMP_Text[] texts = new TMP_Text[0];
        public Image[] images = new Image[0];
        public SVGImage[] svgImages = new SVGImage[0];
        public Graphic[] colors = new Graphic[0];
        public Button[] buttons = new Button[0];
    }
}
