/*
 * Builds the shop UI from a ShopManager. Init takes the categories in key order, pairs each with
 * the content transform at the same index, and instantiates one ShopLine per product under it. The
 * first ShopBuilder to start becomes the static Instance, and later ones leave it unchanged.
 */
using PeldeLix.Module.ShopOnline;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Tools.Shop.Unity
{
    public class ShopBuilder : MonoBehaviour
    {
        [SerializeField]
        private ShopLine prefab = default;

        [SerializeField]
        private Transform[] contentsPerCategories = default;


        public static ShopBuilder Instance { get; private set; }

        [SerializeField]
        private TextAsset debugJSON = default;
        private void Start()
        {
            if (Instance != null) return;
            Instance = this;
        }

        public void Init<T>(ShopManager<T> manager) where T : Product
        {
            var categories = manager.CategorizedProducts;
            // The loop stops at the shorter of the category count and the content array. For
            // example, 3 categories and 2 transforms fill only the first two.
            for(int a = 0; a < categories.Keys.Count && a < contentsPerCategories.Length; a++)
            {
                var name = categories.Keys.ToList()[a];
                // A null product list is passed through as null, so that category gets no lines.
                FillCategory(name, categories[name] == null ? null : categories[name].Cast<Product>().ToList(), a);
            }
        }

        protected virtual void FillCategory(string name, List<Product> products, int counter)
        {
            FillContent(products, contentsPerCategories[counter]);
        }

        protected virtual void FillContent(List<Product> products, Transform content)
        {
            // A category without a product list gets no lines.
            if (products == null) return;
            foreach (var item in products)
            {
                var line = Instantiate(prefab.gameObject, Vector3.zero, Quaternion.identity, content).GetComponent<ShopLine>();
                line.Init(item);
            }
        }
    }
}
