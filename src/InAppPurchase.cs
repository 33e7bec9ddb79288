using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace UnityInApp
{
    /// <summary>
    /// The game's wrapper of Unity IAP. Nothing in the game buys yet; it reads the product prices.
    /// </summary>
    public class InAppPurchase : MonoBehaviourSingleton<InAppPurchase>, IStoreListener
    {
        public const string kProductID_ReviveCard01 = "revive_card_01";

        private IStoreController storeController;
        private Action<bool> initResult;

        public void Init(Action<bool> result)
        {
            initResult = result;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(kProductID_ReviveCard01, ProductType.Consumable);
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// The product's price as a plain number; null before initialization or for an unknown product.
        /// </summary>
        public string GetPriceInfo(string productId)
        {
            if (storeController == null)
                return null;

            var product = storeController.products.WithID(productId);
            if (product == null)
                return null;

            return product.metadata.localizedPrice.ToString();
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            if (initResult != null)
            {
                initResult(true);
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("InAppPurchase OnInitializeFailed " + error);
            if (initResult != null)
            {
                initResult(false);
            }
        }
    }
}
