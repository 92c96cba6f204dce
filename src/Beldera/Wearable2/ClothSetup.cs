/*
 * Stores cloth items for a wearable setup as a ScriptableObject, each item tied to one of the
 * setup's layers by id. The item array is the stored source of truth. byLayers groups it lazily,
 * and GetItem looks items up, creating missing ones in the editor or throwing in a player. Layer
 * references are not serialized: each Item keeps its layer's name, and after loading, the setup
 * sets each item's back-reference and re-resolves the layer, waiting for the setup's afterLoad
 * event if its layers are not loaded yet. StoreClothSetup fills the id-to-name map from store
 * products and caches it for ten seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;
using System.Linq;
using Store;

namespace Beldera.Wearable2 {
    public abstract class ClothSetup : ScriptableObject, ISerializationCallbackReceiver {

        [HideInInspector]
        public abstract Dictionary<int, string> ids { get; }

        public WearableSetup setup;

        public int[] defaultIds;

        public Item[] items;

        /// <summary>
        /// Built on the first read of byLayers and returned unchanged on later reads.
        /// </summary>
        Dictionary<Layer, List<Item>> _byLayers;

        public Dictionary<Layer, List<Item>> byLayers {
            get {
                if(_byLayers == null) {
                    _byLayers = new Dictionary<Layer, List<Item>>();
                    // Every setup layer gets an empty list first, so layers without items still
                    // appear as keys.
                    for (int i = 0; i < setup.layers.Length; i++) {
                        _byLayers.Add(setup.layers[i], new List<Item>());
                    }
                    for(int i = 0; i < items.Length; i++) {
                        // An item whose layer is not one of setup.layers makes this indexer throw
                        // KeyNotFoundException.
                        _byLayers[items[i].layer].Add(items[i]);
                    }

                }
                return _byLayers;
            }
        }

        [Inspect]
        public WearableComponent[] usedIn {
            get {
                // Returns every active WearableComponent in the loaded scenes, whether or not it
                // uses this setup.
                return FindObjectsOfType<WearableComponent>();
            }
        }

        public bool hasItem(int id) {
            for(int i = 0; i < items.Length; i++) {
                if (items[i].id == id) {
                    return true;
                }
            }
            return false;
        }

        public Item AddItem(int id, Layer layer) {
            // The array is rebuilt and replaced, so anyone holding the old array does not see the
            // new item.
            List<Item> toSet = new List<Item>(items);
            Item newItem = new Item(this, id,layer);
            toSet.Add(newItem);
            items = toSet.ToArray();
            Debug.Log("#wearable# Item added.");
            // Refreshes the id-to-name map after the item count changes.
            updateIds();
            return newItem;
        }

        public abstract void updateIds();

        /// <summary>
        /// Item does not override Equals, so Remove matches by reference; an item not in the array
        /// leaves the contents unchanged.
        /// </summary>
        public void DeleteItem(Item item) {
            List<Item> toSet = new List<Item>(items);
            toSet.Remove(item);
            items = toSet.ToArray();
        }

        /// <summary>
        /// A null layer accepts a match on any layer. Found on another layer: throws. Not found: in
        /// the editor, with a layer given, the item is created via AddItem; in the editor without a
        /// layer, null is returned after a warning; in a player it throws.
        /// </summary>
        public Item GetItem(int id, Layer layer = null) {
            Item item = null;
            for (int i = 0; i < items.Length; i++) {
                if (items[i].id == id) {
                    // Compares Layer references, not names.
                    if (items[i].layer != layer && layer!=null) {
                        throw new Exception(string.Format("#Wearable# Wrong layer, item ({0}) {1} is on layer {2}", id, items[i].name, items[i].layer));
                    }
                    item = items[i];
                    break;
                }
            }
            if (item == null) {
                if (Application.isEditor) {
                    if (layer != null) {
                        item = AddItem(id, layer);
                    }
                } else {


                    throw new Exception(string.Format("#Wearable# Item with id ({0}) doesn't exist in {1}.", id, this.ToString()));
                }
            }

            // Only reached in the editor when no layer was given.
            if (item == null) {
                Debug.LogWarningFormat("#Wearable# Trying to load unexisting item with id {0}.", id);
            }
            return item;
        }

        public void OnAfterDeserialize() {
            for(int i = 0; i < items.Length; i++) {
                items[i].context = this;
                // The setup's layers may not be deserialized yet; in that case layer resolution
                // waits for its afterLoad event.
                if (setup.layers == null) {
                    setup.afterLoad.AddListener(items[i].assignLayer);
                }else {
                    items[i].assignLayer();
                }
            }
        }

        public void OnBeforeSerialize() {
        }
    }

    [CreateAssetMenu(fileName = "cloth setup", menuName = "Beldera/Wearable 2/cloth setup")]
    public class StoreClothSetup : ClothSetup {

        Dictionary<int, string> _ids;
        /// <summary>
        /// Real time, in seconds, of the last rebuild of _ids.
        /// </summary>
        public float lastLoad;

        public override Dictionary<int, string> ids {
            get {
                // Rebuilds once the cache is more than 10 s old: loaded at 3.0, a read at 12.9
                // reuses it and a read at 13.5 rebuilds.
                if (_ids == null || lastLoad + 10 < Time.realtimeSinceStartup) {
                    _ids = new Dictionary<int, string>();
                    var products = StoreManager.Instance.products;
                    foreach (var product in products) {
                        // Only products whose type string is exactly "WearableProduct" are kept,
                        // keyed by product key.
                        if (product.Value.productType.Equals("WearableProduct")) {
                            _ids.Add(product.Key, product.Value.name);
                        }
                    }
                    lastLoad = Time.realtimeSinceStartup;
                }
                return _ids;
            }
        }

        /// <summary>
        /// Clearing both fields and reading Count forces an immediate rebuild from the store.
        /// </summary>
        public override void updateIds() {
            lastLoad = 0;
            _ids = null;
            int i = ids.Count;
        }
    }
    /// <summary>
    /// Settings for an extra texture stamp on an item; Item shows them in the inspector only when
    /// hasAditionalStamp is set.
    /// </summary>
    [Serializable]
    public class AdditionalStamp {
        public Texture2D texture;
        public Rect clip;
        public Vector2 offset;
        public Vector2 scale;
        public float rotation;
        public float corelation = 0.5f;
    }
    /// <summary>
    /// One cloth entry in a ClothSetup. CompareTo orders items by priority, and the layer survives
    /// serialization only through layerName.
    /// </summary>
    [Serializable]
    public class Item : IComparable<Item>, ISerializationCallbackReceiver {

        public Item(ClothSetup context, int id, Layer layer) {
            this.context = context;
            this.id = id;
            this.layer = layer;
            if (context.ids.ContainsKey(id)) {
                this.name = context.ids[id];
            }
        }

        /// <summary>
        /// Rebuilt from layerName by assignLayer after loading.
        /// </summary>
        [NonSerialized, HideInInspector]
        public Layer layer;

        [SerializeField, HideInInspector]
        string layerName;

        [Group("Item info"),HideInInspector,ReadOnly]
        public int id;

        [Group("Item info"), HideInInspector,ReadOnly]
        public string name;
        

        [Group("Item info"),HideInInspector,ReadOnly]
        public ClothSetup context;

        public Texture2D texture;
        /// <summary>
        /// Items sort by ascending priority through CompareTo.
        /// </summary>
        public int priority;
        public Category category;

        [Serializable]
        public class RealLink {
            public string url;
            public Color color;
            public Sprite icon;
        }
        [SerializeField]
        public RealLink []promoLinks;

        public Color color = Color.white;

        public Color color2 = Color.black;
        public Color color3 = Color.black;
        public bool hasPhysicsPart;

        [Inspect("physics")]
        public SpawnablePart[] physicsObject;

        /// <summary>
        /// Inspector condition for physicsObject.
        /// </summary>
        bool physics() {
            return hasPhysicsPart;
        }

        public bool hasAditionalStamp;
        [DisplayAsParent(true)]
        [Inspect("stamp")]
        public AdditionalStamp stampSetup = new AdditionalStamp();

        bool stamp() {
            return hasAditionalStamp;
        }

        [Inspect]
        public void delete() {
            context.DeleteItem(this);
        }

        public override string ToString() {
            return string.Format("[{0}-{1}] {2}", layer != null ? layer.name : string.Empty, id, name);
        }

        public void OnBeforeSerialize() {
            // A null layer stores an empty name. A layer with an empty name keeps the previously
            // stored name. Otherwise the layer's name is stored: "Shirts" stays "Shirts".
            layerName = layer == null ? string.Empty : (layer.name.Equals(string.Empty) ? layerName : layer.name);
        }

        /// <summary>
        /// Takes the first setup layer whose name equals layerName; with no match, or without a
        /// setup or its layers, the current layer stays unchanged.
        /// </summary>
        public void assignLayer() {
            if(context.setup != null && context.setup.layers != null) {
                for (int i = 0; i < context.setup.layers.Length; i++) {
                    if (context.setup.layers[i].name.Equals(layerName)) {
                        this.layer = context.setup.layers[i];
                        break;
                    }
                }
            }
        }
        public void OnAfterDeserialize() {
            assignLayer();
        }

        /// <summary>
        /// A null other sorts before this item.
        /// </summary>
        public int CompareTo(Item other) {
            if (other == null) {
                return 1;
            }
            return priority.CompareTo(other.priority);
        }
    }



    [Serializable]
    public class Layer {
        public override string ToString() {
            // Shows the red channel of both mask colours rounded to three decimals, e.g. 0.12345
            // becomes 0.123.
            return name + " ( " + Mathf.Round(maskColor.r * 1000)/1000f + " | " + Mathf.Round(detailMaskColor.r * 1000) / 1000f + " )";
        }

        public string name;
        public Color maskColor;
        public Color detailMaskColor;
        public LayerMode mode;


        public bool MaskByAlpha;
        public float colorCorelationWitdth = 0.1f;
        public float maxCorelation = 0.1f;

    }

    /// <summary>
    /// Static slot shared by the whole application, holding the last stored render texture and the
    /// local time it was stored.
    /// </summary>
    public static class TextureHolder {
        public static DateTime savedTime;
        public static RenderTexture texture;
        public static void updateTexture(RenderTexture texture) {
            savedTime = DateTime.Now;
            TextureHolder.texture = texture;
        }
    }
}
