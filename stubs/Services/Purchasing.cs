// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store with the builder's products that answers every purchase unpaid.
using System;
using System.Collections;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>(); }

    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        internal ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Every product reports this fixed price and string; real Unity IAP fills metadata with
        /// the store's localized prices.
        /// </summary>
        public decimal localizedPrice => 0.99m;
        public string localizedPriceString => "$0.99";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        readonly List<Product> _all;
        internal ProductCollection(List<Product> all) { _all = all; }
        public Product WithID(string id) => _all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    // Store-specific ids by store name, filled by a collection initializer: { id, storeName }.
    public class IDs : IEnumerable
    {
        readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) _byStore[s] = id; }
        IEnumerator IEnumerable.GetEnumerator() => _byStore.GetEnumerator();
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule
    {
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();
        ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        // This platform has no app store, so the store-specific id is the product id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The product type is dropped as well, while the real definition keeps it.
            Products.Add(new Product(new ProductDefinition(id, id)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Set only by the Tests assembly: purchases then go through ProcessPurchase.
        internal static bool Paid;
        internal static void Reset() => Paid = false;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(new List<Product>(builder.Products)));
            // OnInitialized runs synchronously and initialization never fails, whereas real Unity
            // IAP answers asynchronously and can call OnInitializeFailed.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener _listener;
        public ProductCollection products { get; }
        internal Store(IStoreListener listener, ProductCollection products) { _listener = listener; this.products = products; }

        public void InitiatePurchase(Product product)
        {
            if (UnityPurchasing.Paid) _listener.ProcessPurchase(new PurchaseEventArgs(product));
            else _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() => this is T extension ? extension : default;
        /// <summary>
        /// Restoring reports success without replaying any purchase; on Apple platforms real Unity
        /// IAP calls ProcessPurchase for each restored purchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) => callback(true);
    }
}
