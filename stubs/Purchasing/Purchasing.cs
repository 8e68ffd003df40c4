// Stand-in for the Unity IAP package (UnityEngine.Purchasing) and the app store behind it (Google
// Play / App Store billing cannot be had here). It is a billing service that answers UNPAID: every
// purchase ends in IStoreListener.OnPurchaseFailed, unless a test's own call to
// StandInStore.PayNextPurchase() has told it to pay the next one. No start or setting turns paying on.
// Initialization succeeds with the products the game configured; answers reach the listener on the
// next frame, as a store's answer would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    /// <summary>Store-specific extensions; the stand-in store has none.</summary>
    public interface IExtensionProvider { }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id)) products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title) { localizedPriceString = priceString; localizedTitle = title; }
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        readonly Product[] items;
        internal ProductCollection(Product[] items) { this.items = items; }
        public Product[] all => items;
        public Product WithID(string id) => items.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Connects the listener to the stand-in store; OnInitialized (or, with no products, OnInitializeFailed) comes next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => new Product(d, StandInStore.MetadataFor(d.id))).ToArray();
            EngineLoop.Post(() =>
            {
                if (products.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(new StandInStore.Controller(listener, products), new StandInStore.Extensions());
            });
        }
    }

    /// <summary>
    /// The store's side: its price list (set by the host or a test) and the one switch that lets a
    /// purchase be paid, which only a test's own call sets.
    /// </summary>
    public static class StandInStore
    {
        static bool payNext;
        static readonly Dictionary<string, ProductMetadata> catalogue = new Dictionary<string, ProductMetadata>();

        /// <summary>Every purchase the store has answered: product id and whether it was paid.</summary>
        public static readonly List<(string productId, bool paid)> Answers = new List<(string, bool)>();

        /// <summary>Test-only: the next purchase is paid (once). Off by default; nothing but a test calls it.</summary>
        public static void PayNextPurchase() { payNext = true; }

        /// <summary>Puts a product in the store's price list (price shown as the store formats it).</summary>
        public static void SetProduct(string id, string priceString, string title)
            => catalogue[id] = new ProductMetadata(priceString, title);

        /// <summary>Forgets the switch, the price list and the answers.</summary>
        public static void Reset() { payNext = false; catalogue.Clear(); Answers.Clear(); }

        internal static ProductMetadata MetadataFor(string id)
            => catalogue.TryGetValue(id, out ProductMetadata m) ? m : new ProductMetadata("", id);

        internal sealed class Extensions : IExtensionProvider { }

        internal sealed class Controller : IStoreController
        {
            readonly IStoreListener listener;
            Product inFlight;

            internal Controller(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }
            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) == null)
                {
                    EngineLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                if (inFlight != null)
                {
                    EngineLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                inFlight = product;
                bool pay = payNext;
                payNext = false;
                EngineLoop.Post(() =>
                {
                    inFlight = null;
                    Answers.Add((product.definition.id, pay));
                    if (!pay)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                        return;
                    }
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }
    }
}
