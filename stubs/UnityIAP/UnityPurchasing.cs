// Stand-in for Unity IAP (UnityEngine.Purchasing): billing that answers unpaid. Initialising reports the added
// products, none available to buy and none with a receipt; every purchase fails; restore restores nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// ConfigurationBuilder gathers product definitions, a repeated id replacing the earlier one,
    /// and Initialize turns them into products with empty metadata, held by the builder's Store,
    /// before calling the listener back. Every later purchase or restore on that Store answers at
    /// once, through the same listener or through the callback.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }
    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
            isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    /// <summary>A store product. Without a store none is available and none carries a receipt.</summary>
    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return false; } }
        public string receipt { get { return null; } }
        public bool hasReceipt { get { return receipt != null; } }
        public string transactionID { get { return null; } }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }
        public Product[] all { get; private set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        /// <summary>Public here only so that a test can hand a purchase to its listener itself.</summary>
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        internal readonly Store store = new Store();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)store; }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = builder.store;
            store.listener = listener;
            store.products = new ProductCollection(builder.definitions
                .Select(d => new Product(d, new ProductMetadata("", "", "", "", 0m))).ToArray());
            Debug.Log(string.Format("[UnityIAP] Initialized with {0} products, none available to purchase", store.products.all.Length));
            // The stub calls OnInitialized before Initialize returns, whereas Unity IAP reports
            // initialisation asynchronously, after the call.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store: one object serves as controller, extension provider and store configuration.</summary>
    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration
    {
        internal IStoreListener listener;
        public ProductCollection products { get; internal set; }

        /// <summary>
        /// No purchase ever reaches ProcessPurchase in this stub, unlike Unity, where a completed
        /// store purchase does.
        /// </summary>
        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            var reason = product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PurchasingUnavailable;
            Debug.Log(string.Format("[UnityIAP] InitiatePurchase({0}): failed, {1}", productId, reason));
            listener.OnPurchaseFailed(product ?? new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata("", "", "", "", 0m)), reason);
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[UnityIAP] RestoreTransactions: nothing to restore");
            if (callback != null) callback(true);
        }

        public void SetPublicKey(string key) { Debug.Log("[UnityIAP] SetPublicKey(" + key + ")"); }
    }
}
