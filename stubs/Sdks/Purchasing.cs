// Plain stand-in for the Unity IAP billing service (UnityEngine.Purchasing). The store lists each
// product the game adds, available and unpaid (no receipt); every purchase fails with
// PaymentDeclined, except the next one after a test's own call to StandInStore.AllowNextPurchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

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

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }
    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; } = "";
        public string localizedDescription { get; internal set; } = "";
        public string localizedPriceString { get; internal set; } = "";
    }
    public class Product
    {
        internal Product(ProductDefinition d) { definition = d; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// These are fixed in this stub: every product is purchasable and has no receipt. Unity IAP
        /// reports the store's answer, so owned non-consumables never show as bought here.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => false;
    }
    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids.Add(new KeyValuePair<string, string>(s, id)); }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
    }

    namespace Extension
    {
        public interface IPurchasingModule { }
        public abstract class AbstractPurchasingModule : IPurchasingModule { }
    }

    public class StandardPurchasingModule : Extension.AbstractPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(Extension.IPurchasingModule first, params Extension.IPurchasingModule[] rest) => new ConfigurationBuilder();
        /// <summary>
        /// This stub drops the store IDs, whereas Unity IAP uses them to map the product to each
        /// store's own ID.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public abstract class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var c = new StandInStore(listener);
            foreach (var d in builder.products) c.products.all.Add(new Product(d));
            // This stub calls back at once, inside Initialize, and never calls OnInitializeFailed.
            // Unity IAP answers asynchronously once the store replies.
            listener.OnInitialized(c, c);
        }
    }

    /// <summary>The stand-in store. It answers unpaid; only a test's own call lets one purchase through.</summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        static bool allowNext;
        readonly IStoreListener listener;
        internal StandInStore(IStoreListener l) { listener = l; }
        public ProductCollection products { get; } = new ProductCollection();
        public static void AllowNextPurchase() { allowNext = true; }
        public void InitiatePurchase(Product product)
        {
            if (allowNext) { allowNext = false; listener.ProcessPurchase(new PurchaseEventArgs(product)); }
            else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
        static StandInStore() { UnityHost.OnReset += () => allowNext = false; }
    }
}
