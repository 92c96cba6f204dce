/*
 * StructureItem pairs a transform's name with its path. WearableSetup holds the layers and a
 * reference hierarchy, which GetReferenceStructure flattens into StructureItems through the
 * recursive AddToStructure and caches in _struct. afterLoad is raised each time the asset is
 * deserialized.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Beldera.Wearable2 {
    [System.Serializable]
    public class StructureItem {
        public string name;
        public string pathName;

        public StructureItem(string name, string pathName) {
            this.name = name;
            this.pathName = pathName;
        }

        public override string ToString() {
            return name;
        }
    }

    [CreateAssetMenu(fileName = "Wearable setup", menuName = "Beldera/Wearable 2/global setup")]
    public class WearableSetup : ScriptableObject, ISerializationCallbackReceiver {
        public GameObject refernceStructure;

        string lastStruct = string.Empty;
        List<StructureItem> _struct;

        [UnityEngine.SerializeField]
        public Layer[] layers;

        public UnityEvent afterLoad = new UnityEvent();

        public List<StructureItem> GetReferenceStructure() {
            if(_struct == null || !lastStruct.Equals(refernceStructure.name)) {
                _struct = new List<StructureItem>();
                AddToStructure(refernceStructure.transform, string.Empty);
            }

            return _struct;
        }

        /// <summary>
        /// Paths are relative to the reference root: a root R with child A and grandchild B gives
        /// paths "R", "A" and "A/B", since children of the root get no prefix and deeper levels add
        /// their parent's name and a slash, the form Transform.Find takes.
        /// </summary>
        void AddToStructure(Transform tr, string prefix, int deep = 0) {
            _struct.Add(new StructureItem(tr.name, prefix + tr.name));
            for(int i = 0; i < tr.childCount; ++i) {
                if(deep == 0) {
                    AddToStructure(tr.GetChild(i), prefix, deep + 1);
                }
                else {
                    AddToStructure(tr.GetChild(i), prefix + tr.name + "/", deep + 1);
                }
            }
        }

        public void OnBeforeSerialize() {

        }

        public void OnAfterDeserialize() {
            afterLoad.Invoke();
        }
    }
}
