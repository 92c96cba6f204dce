/*
 * A wearable part that puts one item's material into a single slot of a renderer, chosen by item
 * id. A previewed id overrides the default until resetToDefault. As a struct, changes made on a
 * copy do not reach the stored value.
 */
using System;
using UnityEngine;
namespace Wearable {
    [Serializable]
    public struct MaterialPart : Part {
        public string name;
        public Renderer renderer;
        public int index;
        public int defaultItem;
        int itemToPreview;

        public MaterialItem[] items;

        public string getName() {
            return name;
        }

        public bool previewItem(int id) {
            foreach(MaterialItem m in items) {
                if (m.id == id) {
                    itemToPreview = id;
                    updatePart();
                    return true;
                }
            }
            return false;
        }

        public void updatePart() {
            // A preview of 0 or less falls back to defaultItem: preview 3 uses item 3, and preview
            // 0 uses the default.
            int toset = itemToPreview>0 ? itemToPreview : defaultItem;
            foreach (MaterialItem m in items) {
                if (m.id == toset) {
                    // sharedMaterials returns a copy of the array, so the edited array must be
                    // assigned back.
                    Material []mats = renderer.sharedMaterials;
                    mats[index] = m.material;
                    renderer.sharedMaterials = mats;
                    break;
                }
            }
        }

        public int defItem {
            get {
                return defaultItem;
            }
            set {
                // Only an id present in items becomes the default; an unknown id keeps the old
                // default, but the preview is still cleared.
                foreach(MaterialItem m in items) {
                    if (m.id == value) {
                        defaultItem = value;
                    }
                }
                resetToDefault();
            }
        }

        public void resetToDefault() {
            itemToPreview = 0;
            updatePart();
        }
    }
}
