// Stands in for the in-app purchasing service (UnityEngine.Purchasing): a store that knows the
// products it was configured with and answers unpaid, unless a test approved the purchase.
// It answers on the next frame and prints a line per call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { UserCancelled }
    public enum PurchaseProcessingResult { Complete }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored here, while Unity uses it to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            UnityPurchasing.Log("AddProduct " + id + " " + type);
            if (definitions.Find(d => d.id == id) == null) definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get { return id; } }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        /// <summary>
        /// Always true here, while in Unity it follows what the store reports for the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        // Product ids a test approved; each approval pays for one purchase.
        static List<string> approvals = new List<string>();

        // Only tests call it: the next purchase of this product is paid.
        public static void ApproveForTest(string productId) { approvals.Add(productId); }

        internal static bool TakeApproval(string productId) { return approvals.Remove(productId); }

        internal static void Log(string text) { Debug.Log("Purchasing: " + text); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Log("Initialize with " + builder.definitions.Count + " products");
            Product[] products = builder.definitions.ConvertAll(d => new Product(d)).ToArray();
            Engine.NextFrame(() =>
            {
                if (products.Length == 0)
                {
                    Log("OnInitializeFailed " + InitializationFailureReason.NoProductsAvailable);
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                Log("OnInitialized");
                listener.OnInitialized(new StoreController(listener, products), new ExtensionProvider());
            });
        }

        class ExtensionProvider : IExtensionProvider { }

        class StoreController : IStoreController
        {
            readonly IStoreListener listener;

            internal StoreController(IStoreListener listener, Product[] products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            // The purchase ends on the next frame, paid only if a test approved it.
            public void InitiatePurchase(Product product)
            {
                string id = product.definition.id;
                Log("InitiatePurchase " + id);
                bool paid = TakeApproval(id);
                Engine.NextFrame(() =>
                {
                    if (paid)
                    {
                        Log("ProcessPurchase " + id);
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                        return;
                    }
                    // Every unapproved purchase fails with UserCancelled here, while a real store
                    // also reports other reasons.
                    Log("OnPurchaseFailed " + id + " " + PurchaseFailureReason.UserCancelled);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                });
            }
        }
    }
}
