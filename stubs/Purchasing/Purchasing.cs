// Stand-in for the engine's in-app purchasing service: initialises with the products the game configures and answers every purchase unpaid (PaymentDeclined) unless a test calls TestStore.ApproveNextPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Real metadata is filled from the store's catalogue; here the price string stays empty,
        /// the price stays zero and the currency is fixed at USD.
        /// </summary>
        public string localizedPriceString { get; internal set; } = "";
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; } = "USD";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Every configured product stays purchasable here, while the real service takes this from
        /// the store.
        /// </summary>
        public bool availableToPurchase { get; internal set; } = true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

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
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules are ignored here; the real builder uses them to choose which stores to
        /// configure.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id)) products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // The store answers on the next frame: initialised with the configured products, or failed when there are none.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener, builder.products);
            FrameRunner.Later(() =>
            {
                if (controller.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller, new ExtensionProvider());
            });
        }

        /// <summary>
        /// A real extension provider hands out store-specific extensions through GetExtension; this
        /// one offers none.
        /// </summary>
        sealed class ExtensionProvider : IExtensionProvider { }

        sealed class StoreController : IStoreController
        {
            readonly IStoreListener listener;
            /// <summary>
            /// Pending purchases live only in this controller, so unlike the real service they are
            /// not delivered to ProcessPurchase again after the game restarts and initialises anew.
            /// </summary>
            readonly HashSet<Product> pending = new HashSet<Product>();
            public ProductCollection products { get; }

            public StoreController(IStoreListener listener, List<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection { all = definitions.Select(d => new Product { definition = d }).ToArray() };
            }

            public void InitiatePurchase(Product product)
            {
                var known = product == null ? null : products.WithID(product.definition.id);
                if (known == null) { FrameRunner.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable)); return; }
                if (pending.Contains(known)) { FrameRunner.Later(() => listener.OnPurchaseFailed(known, PurchaseFailureReason.ExistingPurchasePending)); return; }
                var approval = TestStore.TakeApproval();
                if (approval == null) { FrameRunner.Later(() => listener.OnPurchaseFailed(known, PurchaseFailureReason.PaymentDeclined)); return; }
                known.transactionID = "test-" + Guid.NewGuid().ToString("N");
                known.receipt = TestStore.IssueReceipt(known, approval.Value);
                pending.Add(known);
                FrameRunner.Later(() =>
                {
                    if (listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = known }) == PurchaseProcessingResult.Complete) pending.Remove(known);
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null && pending.Remove(product)) TestStore.Confirmed.Add(product.definition.id);
            }
        }
    }

    // Test hook: a purchase goes through only after a test's own call here.
    public static class TestStore
    {
        static readonly Queue<bool> approvals = new Queue<bool>();
        internal static readonly Dictionary<string, (string productId, string transactionId, bool valid)> receipts = new Dictionary<string, (string, string, bool)>();
        // Product ids whose purchase the game confirmed.
        public static readonly List<string> Confirmed = new List<string>();

        static TestStore() { EngineLoop.OnReset += () => { approvals.Clear(); receipts.Clear(); Confirmed.Clear(); }; }

        // The next purchase started is paid; its receipt passes validation only when receiptValid is true.
        public static void ApproveNextPurchase(bool receiptValid) => approvals.Enqueue(receiptValid);

        internal static bool? TakeApproval() => approvals.Count > 0 ? approvals.Dequeue() : (bool?)null;

        internal static string IssueReceipt(Product product, bool valid)
        {
            string receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
            receipts[receipt] = (product.definition.id, product.transactionID, valid);
            return receipt;
        }
    }
}
