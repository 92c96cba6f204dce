/*
 * Loads the coin catalogue from a Resources JSON text asset on first use and indexes it by id.
 * Load reads a list of top-level categories with JSONBaseManager.settings, then Add walks each
 * category tree, putting categories in one map and every other item, cast to Product, in another.
 * The products property and getCatergory call Load first; getProduct goes through products.
 */
using System;
using System.Collections.Generic;
using Beldera.JSONBase;
using Newtonsoft.Json;
using UnityEngine;

namespace Store
{
    [Serializable]
    public class StoreItem
    {
        public int id;
        public string name;
    }
    // A thing bought with coins; productType is "WearableProduct" or "BonusProduct". The icon is the
    // sprite resource named iconName.
    [Serializable]
    public class Product : StoreItem
    {
        public string productType;
        public string iconName;
        Sprite _icon;

        /// <summary>
        /// Newtonsoft skips this property, so only iconName is read from or written to JSON.
        /// </summary>
        [JsonIgnore]
        public Sprite icon
        {
            get
            {
                // The sprite is cached after the first successful load; a null result is tried
                // again on the next read.
                if (_icon == null && !string.IsNullOrEmpty(iconName)) _icon = Resources.Load<Sprite>(iconName);
                return _icon;
            }
        }
    }
    // A group of products and sub-categories; in the catalogue each child names its class in
    // "$type" (Store.Product or Store.Category).
    [Serializable]
    public class Category : StoreItem
    {
        public List<StoreItem> childrens = new List<StoreItem>();
    }
    // The coin catalogue, read from the Resources file named by catalogueName: a list of categories.
    public class StoreManager : Singleton<StoreManager>
    {
        public string catalogueName = "store";

        Dictionary<int, Product> _products;
        Dictionary<int, Category> categories;

        public IDictionary<int, Product> products
        {
            get
            {
                Load();
                return _products;
            }
        }

        public Product getProduct(int id)
        {
            Product product;
            return products.TryGetValue(id, out product) ? product : null;
        }

        public Category getCatergory(int id)
        {
            Load();
            Category category;
            return categories.TryGetValue(id, out category) ? category : null;
        }

        void Load()
        {
            // The maps are created before the asset is read, so a missing asset is logged once and
            // leaves both maps empty for good.
            if (_products != null) return;
            _products = new Dictionary<int, Product>();
            categories = new Dictionary<int, Category>();
            var asset = Resources.Load<TextAsset>(catalogueName);
            if (asset == null)
            {
                Debug.LogError("#store# Catalogue " + catalogueName + " not found.");
                return;
            }
            foreach (var category in JsonConvert.DeserializeObject<List<Category>>(asset.text, JSONBaseManager.settings))
            {
                Add(category);
            }
        }

        void Add(StoreItem item)
        {
            var category = item as Category;
            if (category == null)
            {
                // Any non-category item must be a Product or this cast throws; a repeated id makes
                // Dictionary.Add throw.
                _products.Add(item.id, (Product)item);
                return;
            }
            categories.Add(category.id, category);
            foreach (var child in category.childrens)
            {
                // Depth-first, so products of nested categories land in the same flat map as
                // top-level ones.
                Add(child);
            }
        }
    }
}
