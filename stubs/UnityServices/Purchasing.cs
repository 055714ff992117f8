// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises with the products asked for; every purchase answers unpaid (PaymentDeclined) unless a test approves it.
// As the store's dialog on a phone does, a purchase sends the app to the background and back around its answer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined = 5 }
    public enum InitializationFailureReason { }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; internal set; }
        /// <summary>
        /// Every product starts purchasable; Unity IAP sets this from the store's answer during
        /// initialization.
        /// </summary>
        internal Product(ProductDefinition definition) { this.definition = definition; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        readonly List<Product> products;
        internal ProductCollection(List<Product> products) { this.products = products; }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        internal static int approvedPurchases;

        public static StandardPurchasingModule Instance() { return instance; }

        /// <summary>Test hook: the next InitiatePurchase is paid and goes to ProcessPurchase.</summary>
        public static void ApproveNextPurchaseForTest() { approvedPurchases++; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers listener.OnInitialized at once with the products asked for.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.definitions.Select(d => new Product(d)).ToList());
            Debug.Log("[Purchasing] Initialized with " + builder.definitions.Count + " products");
            listener.OnInitialized(store, store);
        }

        class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; private set; }

            public StandInStore(IStoreListener listener, List<Product> list) { this.listener = listener; products = new ProductCollection(list); }

            /// <summary>
            /// The listener is answered before this call returns, while Unity IAP answers later
            /// from the store. A Pending result from ProcessPurchase is ignored, and
            /// availableToPurchase is not checked.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                EngineLoop.PauseApplication(true);
                if (StandardPurchasingModule.approvedPurchases > 0)
                {
                    StandardPurchasingModule.approvedPurchases--;
                    Debug.Log("[Purchasing] Purchase approved: " + product.definition.id);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("[Purchasing] Purchase declined: " + product.definition.id);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                EngineLoop.PauseApplication(false);
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T ext ? ext : default(T); }

            /// <summary>
            /// Reports success at once and replays nothing, whereas Unity IAP on Apple sends each
            /// restored non-consumable through ProcessPurchase before this callback.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) { if (callback != null) callback(true); }
        }
    }
}
