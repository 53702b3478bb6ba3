// Stand-in for Unity In-App Purchasing (UnityEngine.Purchasing), the billing service. It answers
// unpaid: every purchase fails with PaymentDeclined, unless a test has just called
// UnityPurchasing.ApproveNextPurchaseForTests(), which lets exactly the next one through. Prices
// come from the optional file UnityPurchasing.PricesFilePath,
// {"<product id>": {"price": "0.99", "currency": "USD"}}; unlisted products have empty ones.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// ConfigurationBuilder only collects product IDs, Initialize turns them into a Store that
    /// serves as both controller and extension provider, and every listener callback runs inside
    /// the call that triggers it.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, Unknown }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The product type is dropped, so consumable and non-consumable products behave alike
        /// here, whereas Unity IAP keeps the type on the product definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public class ProductDefinition { public string id { get; internal set; } }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public static class UnityPurchasing
    {
        private static string pricesFilePath;
        private static bool approveNextPurchase;

        /// <summary>Default: store_prices.json under Application.persistentDataPath.</summary>
        public static string PricesFilePath
        {
            get { return pricesFilePath ?? Path.Combine(Application.persistentDataPath, "store_prices.json"); }
            set { pricesFilePath = value; }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            var prices = new Dictionary<string, JsonElement>();
            if (File.Exists(PricesFilePath))
                prices = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(PricesFilePath));
            foreach (var id in builder.ids)
            {
                JsonElement entry, price, currency;
                bool listed = prices.TryGetValue(id, out entry);
                store.products.all.Add(new Product
                {
                    definition = new ProductDefinition { id = id },
                    metadata = new ProductMetadata
                    {
                        localizedPriceString = listed && entry.TryGetProperty("price", out price) ? price.ToString() : "",
                        isoCurrencyCode = listed && entry.TryGetProperty("currency", out currency) ? currency.ToString() : ""
                    }
                });
            }
            // OnInitialized runs before Initialize returns, while Unity IAP reports initialization
            // later, after it has reached the store.
            listener.OnInitialized(store, store);
        }

        /// <summary>Test hook: the next purchase (one) succeeds.</summary>
        public static void ApproveNextPurchaseForTests() { approveNextPurchase = true; }

        /// <summary>Test hook: withdraws an unused approval; default prices file path.</summary>
        public static void ResetForTests()
        {
            approveNextPurchase = false;
            pricesFilePath = null;
        }

        private sealed class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (product == null || !products.all.Contains(product))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                bool paid = approveNextPurchase;
                approveNextPurchase = false;
                Debug.Log("Store: " + product.definition.id + (paid ? " paid (a test approved it)" : " not paid"));
                if (paid)
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
