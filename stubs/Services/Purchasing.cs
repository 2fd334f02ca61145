// Stand-in of Unity IAP (UnityEngine.Purchasing): a store with the configured products, where billing answers unpaid unless a test pays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; private set; }
        public string localizedPriceString { get; private set; }
        public ProductMetadata(string isoCurrencyCode, string localizedPriceString) { this.isoCurrencyCode = isoCurrencyCode; this.localizedPriceString = localizedPriceString; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>
        /// Every product is available to purchase here.
        /// </summary>
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
        public void Add(string id, string storeName) { ids.Add(new KeyValuePair<string, string>(id, storeName)); }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        /// <summary>
        /// The store IDs are ignored, and only the id and type are kept.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        static readonly string[] prices = { "$0.99", "$4.99", "$9.99", "$19.99", "$49.99" };
        static bool nextPurchasePaid;

        class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; private set; }
            public Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(Product product)
            {
                if (nextPurchasePaid)
                {
                    nextPurchasePaid = false;
                    Console.WriteLine("Store: " + product.definition.id + " paid");
                    // The returned result is dropped, so a Pending answer is not kept and nothing
                    // can confirm it later.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Console.WriteLine("Store: " + product.definition.id + " not paid, payment declined");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Prices come from the order of the products, not from a store, all in USD: the first
            // costs $0.99, and the fifth and any later one cost $49.99.
            Product[] all = builder.products.Select((d, i) =>
                new Product(d, new ProductMetadata("USD", prices[Math.Min(i, prices.Length - 1)]))).ToArray();
            Controller controller = new Controller(listener, new ProductCollection(all));
            // Initialization succeeds at once, so OnInitializeFailed is never called here.
            listener.OnInitialized(controller, controller);
        }

        // Only a test may call this (internal, seen by the Tests assembly): the next purchase is then paid, once.
        internal static void SetNextPurchasePaid() { nextPurchasePaid = true; }

        internal static void Reset() { nextPurchasePaid = false; }
    }
}
