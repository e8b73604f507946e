using PeldeLix.API.NET;
using PeldeLix.Module.ShopOnline;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Tools.Shop.Unity
{
    public partial class ShopLine
    {
        [SerializeField]
        private Text nameText = default;

        [SerializeField]
        private Text priceText = default;

        [SerializeField]
        private Image icon = default;

        private Product product;

        /// <summary>
        /// Shows the product's name, its price in coins and, once downloaded, its icon.
        /// </summary>
        public void Init(Product product)
        {
            this.product = product;
            nameText.text = product.Name;
            priceText.text = product.PriceCoins.ToString();
            product.GetIcon().Then(sprite => { icon.sprite = sprite; });
        }

        /// <summary>
        /// Buys the line's product with coins.
        /// </summary>
        private IPromise<APIResponse> CallbackOnClick()
        {
            return ShopAPI.BuyProduct(product, TRANSACTION_TYPE.COINS);
        }
    }
}
