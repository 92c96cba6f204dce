/*
 * Keeps the list of worn item ids, stores it through PersistData and rebuilds the outfit from it.
 * UpdateCloths resolves the ids into sorted items, paints each item's texture and stamp into one
 * render texture with repeated blits through processingMaterial, and spawns the item's physics
 * prefabs under named transforms of root. LoadCloths reads the ids, falling back to the cloth
 * defaults, and redraws. setItem edits the ids, and SaveCloths writes them only when they differ
 * from the lastSavedIds snapshot. Start loads the ids and subscribes to server-side changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Beldera.Persist;
using UnityEngine;

namespace Beldera.Wearable2 {
    [ExecuteInEditMode]
    public class WearableComponent : MonoBehaviour {

        public const string wearedIdKey = "wearedId";
        public ClothSetup cloth;

        public Material materialToOverwrite;
        public Material processingMaterial;

        public int[] wearedIds;
        /// <summary>
        /// Copy of the ids as last saved or loaded; SaveCloths compares against it to skip writes
        /// when nothing changed.
        /// </summary>
        int[] lastSavedIds;

        /// <summary>
        /// Items resolved from wearedIds by loadItems, in sorted order; UpdateCloths skips null
        /// entries in it.
        /// </summary>
        Item[] toLoad;
        public int TEXTURE_SIZE = 1024;

        /// <summary>
        /// Hierarchy that Part objects are cleared from and that physics prefabs are spawned into,
        /// looked up by path with Find.
        /// </summary>
        public Transform root;

        [NonSerialized]
        [Restrict("layers")]
        [Group("Create", 3)]
        [Expandable(false)]
        [Inspect]
        public Layer layerToCreate;

        [NonSerialized]
        [Inspect]
        [Restrict("itemsIds", RestrictDisplay.Toolbox)]
        [Expandable(false)]
        [Group("Create", 2)]
        public ItemId idToCreate;

        [NonSerialized]
        [Restrict("itemsList", RestrictDisplay.Toolbox)]
        [Background(1, 1, 0, 0.3f)]
        [Expandable(AlwaysExpanded = true)]
        [Inspect(10)]

        public Item edit;

        /// <summary>
        /// Cache for itemsIds(); Create and ReloadIds set it to null so the list is rebuilt.
        /// </summary>
        List<ItemId> _itemsIds;

        /// <summary>
        /// Resolves every worn id through cloth.GetItem and sorts with Item's own ordering, so
        /// paint order follows that ordering rather than the order the ids were worn.
        /// </summary>
        void loadItems() {
            List<Item> items = new List<Item>();
            for(int i = 0; i < wearedIds.Length; ++i) {
                items.Add(cloth.GetItem(wearedIds[i]));
            }
            items.Sort();
            toLoad = items.ToArray();
        }

        /// <summary>
        /// Removes every Part below root, inactive ones included, with DestroyImmediate so it also
        /// works outside play mode; does nothing when root is unassigned.
        /// </summary>
        void deleteAllParts() {
            if(root == null) return;
            var parts = root.GetComponentsInChildren<Part>(true);
            for(int i = 0; i < parts.Length; ++i) {
                DestroyImmediate(parts[i].gameObject);
            }
        }

        [Inspect]
        public void UpdateCloths() {
            // loadItems must come first so toLoad matches wearedIds, and old parts are removed
            // before new ones spawn so repeated updates don't pile them up; each call paints into
            // a fresh render texture.
            loadItems();
            deleteAllParts();
            Debug.Log("updating cloths");
            RenderTexture UVTex = new RenderTexture(TEXTURE_SIZE, TEXTURE_SIZE, 0);

            Category category = Category.All;

            // Merges the categories of all loaded items; physics parts below are filtered against
            // this combined mask.
            for(int i = 0; i < toLoad.Length; ++i) {
                if(toLoad[i] == null) continue;
                category |= toLoad[i].category;
            }

            for(int i = 0; i < toLoad.Length; ++i) {
                Item item = toLoad[i];
                if(item == null) continue;
                // The first blit paints the item texture in its three colors over the whole UV
                // area, limited to the layer's mask color; the second, in single-color mode with
                // half the correlation and zero width, paints the detail mask color.
                if(item.texture != null) {
                    processingMaterial.SetFloat("_Rotation", 0);
                    processingMaterial.SetVector("_Center", new Vector4(0, 0, 0, 1));
                    processingMaterial.SetColor("_MaskColor", item.layer.maskColor);
                    processingMaterial.SetColor("_Color", item.color);
                    processingMaterial.SetColor("_Color2", item.color2);
                    processingMaterial.SetColor("_Color3", item.color3);
                    processingMaterial.shaderKeywords = new string[] { "SINGLE_COLOR_OFF" };
                    processingMaterial.SetVector("_Area", new Vector4(0, 1, 0, 1));
                    processingMaterial.SetVector("_ST", new Vector4(0, 0, 1, 1));
                    processingMaterial.SetFloat("_Corelation", item.layer.maxCorelation);
                    processingMaterial.SetFloat("_CorelWidth", item.layer.colorCorelationWitdth);

                    processingMaterial.SetTexture("_ItemTex", item.texture);

                    // Source and destination are the same texture, so each blit draws over what
                    // earlier items left.
                    Graphics.Blit(UVTex, UVTex, processingMaterial);
                    processingMaterial.SetFloat("_CorelWidth", 0);
                    processingMaterial.SetFloat("_Corelation", item.layer.maxCorelation / 2);
                    processingMaterial.SetColor("_Color", Color.white);
                    processingMaterial.SetColor("_Color2", Color.black);
                    processingMaterial.SetColor("_Color3", Color.black);
                    processingMaterial.shaderKeywords = new string[] { "SINGLE_COLOR_ON" };

                    processingMaterial.SetColor("_MaskColor", item.layer.detailMaskColor);
                    Graphics.Blit(UVTex, UVTex, processingMaterial);
                }

                // _Area is the rectangle covered by the scaled clip: offset (0.2, 0.3), clip 0.1
                // by 0.2 and scale (2, -1) give x 0.2 to 0.4 and y 0.3 to 0.5. _ST holds the clip
                // offset and reciprocal scale, and _Center is the middle of the unscaled
                // rectangle, here (0.25, 0.4).
                if(item.stampSetup != null && item.stampSetup.texture != null) {
                    processingMaterial.SetFloat("_Rotation", item.stampSetup.rotation);
                    processingMaterial.SetColor("_MaskColor", Color.white);
                    processingMaterial.SetColor("_Color", Color.white);
                    processingMaterial.SetVector("_Area", new Vector4(item.stampSetup.offset.x, item.stampSetup.offset.x + item.stampSetup.clip.width * Mathf.Abs(item.stampSetup.scale.x), item.stampSetup.offset.y, item.stampSetup.offset.y + item.stampSetup.clip.height * Mathf.Abs(item.stampSetup.scale.y)));
                    processingMaterial.SetVector("_ST", new Vector4((item.stampSetup.clip.x * item.stampSetup.scale.x) - item.stampSetup.offset.x, (item.stampSetup.clip.y * item.stampSetup.scale.y) - item.stampSetup.offset.y, 1 / item.stampSetup.scale.x, 1 / item.stampSetup.scale.y));
                    Vector4 unscaledArea = new Vector4(item.stampSetup.offset.x, item.stampSetup.offset.x + item.stampSetup.clip.width, item.stampSetup.offset.y, item.stampSetup.offset.y + item.stampSetup.clip.height);
                    processingMaterial.SetVector("_Center", new Vector4((unscaledArea.x + unscaledArea.y) / 2, (unscaledArea.z + unscaledArea.w) / 2, 1, 1));
                    processingMaterial.SetFloat("_Corelation", item.stampSetup.corelation);
                    processingMaterial.SetTexture("_ItemTex", item.stampSetup.texture);

                    Graphics.Blit(UVTex, UVTex, processingMaterial);
                }

                // A physics object spawns when its onlyWithCategory is 0 or shares a bit with the
                // combined category, under the transform found by its path, with its renderer
                // switched to materialToOverwrite; skipNextPartsIfSpawned ends this item's list
                // after a spawn.
                if(item.hasPhysicsPart) {
                    for(int j = 0; j < item.physicsObject.Length; ++j) {
                        if(item.physicsObject[j].onlyWithCategory == 0 || (item.physicsObject[j].onlyWithCategory & category) != 0) {
                            Transform parent = root.Find(item.physicsObject[j].parentId.pathName);
                            var go = UnityEngine.Object.Instantiate(item.physicsObject[j].prefab.gameObject, parent.position, parent.rotation, parent);
                            var rend = go.GetComponent<Renderer>();
                            if(rend != null) {
                                rend.sharedMaterial = materialToOverwrite;
                            }
                            if(item.physicsObject[j].skipNextPartsIfSpawned) break;
                        }
                    }
                }
            }

            // Destroys whatever texture TextureHolder holds before the new one is assigned and
            // handed over.
            if(TextureHolder.texture != null) DestroyImmediate(TextureHolder.texture);
            materialToOverwrite.mainTexture = UVTex;

            TextureHolder.updateTexture(UVTex);
        }

        /// <summary>
        /// Skips the write when the lengths match and every current id occurs in the snapshot, so
        /// [1, 2] against [2, 1] counts as unchanged. The write is tagged as a user change, and
        /// LoadClothsOnServerUpdate reloads only for Server changes.
        /// </summary>
        [Inspect]
        public void SaveCloths() {
            if(lastSavedIds != null && wearedIds.Length == lastSavedIds.Length && wearedIds.Except(lastSavedIds).Count() == 0) {
                return;
            }
            PersistData.Instance.Set(wearedIdKey, wearedIds, source: Source.UserChange);
            PersistData.Instance.Save();

            lastSavedIds = new int[wearedIds.Length];
            wearedIds.CopyTo(lastSavedIds, 0);
        }

        /// <summary>
        /// Maps each loaded item's layer name to its item name, a later item on a layer replacing
        /// an earlier one; toLoad is filled by UpdateCloths, so that has to run first.
        /// </summary>
        public void SendClothsToAnalytics() {
            Dictionary<string, string> dimensions = new Dictionary<string, string>();
            for(int l = 0; l < toLoad.Length; l++) {
                dimensions[toLoad[l].layer.name] = toLoad[l].name;
            }
        }

        [Inspect]
        public void LoadCloths() {
            // With nothing stored, the defaults are worn and saved at once; otherwise the snapshot
            // is taken so an immediate SaveCloths does not write the same ids back.
            wearedIds = PersistData.Instance.Get<int[]>(wearedIdKey);
            if(wearedIds == null || wearedIds.Length == 0) {
                wearedIds = cloth.defaultIds;
                SaveCloths();
            }
            else {
                lastSavedIds = new int[wearedIds.Length];
                wearedIds.CopyTo(lastSavedIds, 0);
            }

            UpdateCloths();
        }


        /// <summary>
        /// For Overwrite layers, removes the first worn item on the same layer before adding, so
        /// that layer holds one item.
        /// </summary>
        public void setItem(int id, bool forceUpdate = true) {
            // Only the first worn item on that layer is removed; for other layer modes the id is
            // simply appended, even if already worn. The new id goes last, and forceUpdate false
            // lets a caller batch changes before one UpdateCloths.
            var item = this.cloth.GetItem(id);
            var idsList = new List<int>(wearedIds);
            if(item.layer.mode == LayerMode.Overwrite) {
                for(int i = 0; i < this.wearedIds.Length; ++i) {
                    if(this.cloth.GetItem(this.wearedIds[i]).layer == item.layer) {
                        idsList.Remove(wearedIds[i]);
                        break;
                    }
                }
            }
            idsList.Add(id);
            this.wearedIds = idsList.ToArray();

            if(forceUpdate) 
                UpdateCloths();
        }

        [Inspect(12)]
        void SaveChanges() {

        }

        public void Start() {
            LoadCloths();
            PersistData.Instance.Subscribe(LoadClothsOnServerUpdate, wearedIdKey);
        }

        public void OnDestroy() {
            PersistData.Unsubscribe(wearedIdKey, LoadClothsOnServerUpdate);
        }

        private void LoadClothsOnServerUpdate(Source source) {
            if(source == Source.Server) {
                LoadCloths();
            }
        }

        /// <summary>
        /// Blends on the CPU and changes original in place. A pixel whose mask color lies within
        /// toleraion of maskColor in RGB distance becomes Lerp(new, original, dist): at distance 0
        /// fully the new color, at 0.05 keeping 5 percent of the original. Without newTexture the
        /// plain colorMultiply is used; Apply uploads the result.
        /// </summary>
        public Texture2D AddLayer(Texture2D original, Texture2D mask, Color maskColor, Texture2D newTexture, Color colorMultiply, float toleraion = 0.1f) {
            for(int x = 0; x < original.width; x++) {
                for(int y = 0; y < original.height; y++) {
                    Color oColor = original.GetPixel(x, y);
                    var maskColorPix = mask.GetPixel(x, y);
                    var dist = (new Vector3(maskColorPix.r, maskColorPix.g, maskColorPix.b) - new Vector3(maskColor.r, maskColor.g, maskColor.b)).magnitude;
                    if(dist < toleraion) {
                        var tempColor = newTexture == null ? colorMultiply : newTexture.GetPixel(x, y) * colorMultiply;
                        oColor = Color.Lerp(tempColor, oColor, dist);
                    }

                    original.SetPixel(x, y, oColor);
                }
            }

            original.Apply();
            return original;
        }

        [Inspect]
        [Group("Create", 10)]
        public void Create() {
            // Refreshes cloth's id table and drops the cache so the new id leaves the itemsIds()
            // list.
            cloth.AddItem(idToCreate.id, layerToCreate);
            cloth.updateIds();
            _itemsIds = null;
        }

        [Inspect]
        [Group("Create", 11)]
        public void ReloadIds() {
            cloth.updateIds();
            _itemsIds = null;
        }

        Item[] itemsList() => cloth.items;
        Layer[] layers() => cloth.setup.layers;

        /// <summary>
        /// Built lazily from cloth.ids, keeping only ids that have no item yet, each paired with
        /// its name.
        /// </summary>
        List<ItemId> itemsIds() {
            if(_itemsIds == null) {
                _itemsIds = new List<ItemId>();
                foreach(var p in cloth.ids) {
                    if(!cloth.hasItem(p.Key)) {
                        _itemsIds.Add(new ItemId(p.Key, p.Value));
                    }
                }
            }

            return _itemsIds;
        }

        /// <summary>
        /// Equality and hashing use id only, so entries with the same id but different names count
        /// as equal.
        /// </summary>
        [Serializable]
        public class ItemId : System.Collections.IEqualityComparer {
            public int id;
            public string name;
            public ItemId(int id, string name) {
                this.id = id;
                this.name = name;
            }

            public override string ToString() {
                return id + " " + name;
            }

            public override int GetHashCode() {
                return id;
            }

            /// <summary>
            /// The new modifier hides the inherited static object.Equals(object, object); this is
            /// the IEqualityComparer version.
            /// </summary>
            public new bool Equals(object x, object y) {
                return x is ItemId && y is ItemId && ((ItemId)x).id == ((ItemId)y).id;
            }

            public int GetHashCode(object obj) {
                return obj is ItemId ? ((ItemId)obj).id : 0;
            }
        }
    }
}
