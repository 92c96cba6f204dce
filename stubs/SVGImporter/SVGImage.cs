// Stand-in for SVG Importer's asset and UI image (written from the game's calls; a property bag, nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    public class SVGAsset : ScriptableObject { }

    public class SVGImage : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] SVGAsset m_VectorGraphics;
        [SerializeField] Type m_Type;

        public SVGAsset vectorGraphics { get { return m_VectorGraphics; } set { m_VectorGraphics = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
    }
}
