/*
 * A wearable part that shows one item as a spawned prefab instance, chosen by item id. The default
 * applies unless a previewed id overrides it. Each update destroys the current instance and, if
 * the chosen item has a prefab, instantiates a new one under the item's parent or defParent. As a
 * struct, the instance reference and preview id live in whichever copy made the call.
 */
using System;
using UnityEngine;
namespace Wearable {
    [Serializable]
    public struct ObjectPart : Part {
        public string name;
        public Transform defParent;
        public int defaultItem;
        int itemToPreview;
        GameObject itemInstance;
        public ObjectItem[] items;

        public int defItem {
            get {
                return defaultItem;
            }
            // Only an id present in items becomes the default; the preview is cleared in every
            // case.
            set {
                foreach (ObjectItem m in items) {
                    if (m.id == value) {
                        defaultItem = value;
                    }
                }
                resetToDefault();
            }
        }

        public string getName() {
            return name;
        }

        public bool previewItem(int id) {
            foreach (ObjectItem m in items) {
                if (m.id == id) {
                    itemToPreview = id;
                    updatePart();
                    return true;
                }
            }
            return false;
        }

        public void updatePart() {
            // Destroy takes effect at the end of the frame, so the old and new instances exist
            // together until then.
            UnityEngine.Object.Destroy(itemInstance);
            // A preview of 0 or less falls back to defaultItem.
            int toset = itemToPreview > 0 ? itemToPreview : defaultItem;
            foreach (ObjectItem m in items) {
                if (m.id == toset) {
                    // An item without a prefab leaves nothing shown once the old instance is gone.
                    if (m.prefab != null) {
                        itemInstance = UnityEngine.Object.Instantiate(m.prefab);
                        // The item's own parent wins over defParent. Setting parent keeps the
                        // world pose, so the local transform is reset to put the prefab at the
                        // parent's origin.
                        itemInstance.transform.parent = m.parent == null ? defParent : m.parent;
                        itemInstance.transform.localPosition = Vector3.zero;
                        itemInstance.transform.localRotation = Quaternion.identity;
                        itemInstance.transform.localScale = Vector3.one;
                    }
                    break;
                }
            }
        }

        public void resetToDefault() {
            itemToPreview = 0;
            updatePart();
        }
    }
}
