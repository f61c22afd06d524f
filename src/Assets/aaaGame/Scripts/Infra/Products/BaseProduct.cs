/*
 * Shop items are defined as ScriptableObject assets that hold display data and a hard-currency
 * purchase flag. Assigning IAPProduct copies the store's localized title, currency, description
 * and price over the asset's values and merges the receipt into Purchased. Subclasses supply only
 * their category and their own data.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.aaaGame.Scripts.Infra.Products
{
    public abstract class BaseProduct : ScriptableObject
    {
        #region NearMiss Methods
        /// <summary>
        /// Private and not marked for Unity serialization, so it is set only through IAPProduct at
        /// runtime.
        /// </summary>
        private Product _iapProduct;
        #endregion NearMiss Methods
        /* This defines how this data itno the current *.asset file */
        #region NearMissData
        public string Name;
        public Texture Icon; // For the ui
        #endregion NearMissData

        /* HARD-CURRENCY DATA */
        #region HardCurrencyData
        [Header("Hard Currency Data")]
        public string PackageID;
        public float HardCurrencyPrice;
        public string Price;
        [Header("This must never be set to TRUE in editor!")]
        [JsonProperty]
        private bool _purchased;
        #endregion HardCurrencyData

        /* GENERIC PROPERTIES */
        #region GenericProperties
        [Header("Base Product Data")]
        public bool EnabledInGame = true;
        public string CurrencyCode = "$";
        /// <summary>
        /// Used as a format string with {0}; IAPProduct replaces it with the store's localized
        /// description.
        /// </summary>
        public string BaseDescription = "{0} Coins";
        public Product IAPProduct
        {
            get { return _iapProduct; }
            set
            {
                _iapProduct = value;
                // The value must be non-null because it is read right after assignment. The OR
                // means a missing receipt never clears a recorded purchase, and it goes through
                // the setter, so it logs.
                Purchased |= IAPProduct.hasReceipt; // Once it's true, it stays true
                Debug.Log(string.Format("[{0}] Populating {1}", GetType().Name, _iapProduct.definition.id));
                Name = _iapProduct.metadata.localizedTitle;
                CurrencyCode = _iapProduct.metadata.isoCurrencyCode;
                BaseDescription = _iapProduct.metadata.localizedDescription;
                Price = _iapProduct.metadata.localizedPriceString;
            }
        }
        #endregion GenericProperties

        /// <summary>
        /// Get category string for display in module categories
        /// </summary>
        /// <returns></returns>
        public abstract string GetCategory();

        /// <summary>
        /// An item counts as hard currency only when it has a PackageID.
        /// </summary>
        public bool IsHardCurrencyItem { get { return !string.IsNullOrEmpty(PackageID); } }
        public bool Purchased { get { return _purchased; } set
        {
            if (value)
            {
                Debug.LogFormat("Product {0} PURCHASED VALUE SET TO TRUE!!!", Name);
            }
            _purchased = value; }
        }
    }
}
