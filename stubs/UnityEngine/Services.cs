// Stand-ins for Unity's services: Unity Ads (UnityEngine.Advertisements), Unity IAP
// (UnityEngine.Purchasing) and Unity Analytics (UnityEngine.Analytics). Ads are ready once
// initialised and a shown ad ends as watched unless a test says otherwise. The store sells the
// products the host lists, at their price, and answers unpaid: a purchase fails and a restore
// finds nothing, unless a test's own call makes it pay or gives the account a product.
// Analytics keep each event and print it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        /// <summary>Stand-in: how the next ads shown end (a test may make them skipped or failed).</summary>
        public static ShowResult nextResult = ShowResult.Finished;
        /// <summary>Stand-in: the placements shown, in order.</summary>
        public static List<string> shown = new List<string>();

        public static void Initialize(string gameId, bool testMode = false) { isInitialized = true; }
        public static bool IsReady(string placementId = null) => isInitialized;
        public static void Show(string placementId, ShowOptions options)
        {
            if (!isInitialized) { options.resultCallback?.Invoke(ShowResult.Failed); return; }
            shown.Add(placementId);
            Engine.Print("Ad shown: " + placementId + " (" + nextResult + ")");
            options.resultCallback?.Invoke(nextResult);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition { public string id; public ProductType type; }
    public class ProductMetadata { public string localizedPriceString; }

    public class Product { public ProductDefinition definition; public ProductMetadata metadata; }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition { id = id, type = type }); return this; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public static class UnityPurchasing
    {
        /// <summary>Stand-in: the products the store sells, with their price text (the host lists them).</summary>
        public static Dictionary<string, string> storePrices = new Dictionary<string, string>();
        /// <summary>Stand-in: whether the player pays. False: every purchase fails; only a test sets it.</summary>
        public static bool paying;
        /// <summary>Stand-in: what the player's store account owns (a restore finds it); only paid purchases or a test add to it.</summary>
        public static List<string> owned = new List<string>();

        /// <summary>The registered products the store sells are loaded; if it sells none, loading fails.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            foreach (var d in builder.products.Where(d => storePrices.ContainsKey(d.id)))
                store.products.all.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = storePrices[d.id] } });
            if (store.products.all.Count == 0)
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else
                listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                if (product == null || !paying)
                {
                    Engine.Print("Store: the purchase of " + productId + " failed");
                    listener.OnPurchaseFailed(product ?? new Product { definition = new ProductDefinition { id = productId } }, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                Engine.Print("Store: " + productId + " bought");
                if (product.definition.type != ProductType.Consumable && !owned.Contains(productId))
                    owned.Add(productId);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                var restored = products.all.Where(p => owned.Contains(p.definition.id)).ToList();
                Engine.Print("Store: restored " + (restored.Count == 0 ? "nothing" : string.Join(", ", restored.Select(p => p.definition.id))));
                foreach (var product in restored)
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                callback(true);
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Stand-in: every event sent, with its values.</summary>
        public static List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Engine.Print("Analytics: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value))));
            return AnalyticsResult.Ok;
        }
    }
}
