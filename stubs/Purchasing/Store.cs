// Library stand-in: Unity IAP (UnityEngine.Purchasing) store interfaces and initialization, written from their callers in src.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Purchasing
{
    /// <summary>The game's side of the store: told about initialization and purchases.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>Buys products and finishes pending purchases.</summary>
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>Marks a store-specific extension.</summary>
    public interface IStoreExtension
    {
    }

    /// <summary>Apple App Store extras.</summary>
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>Hands out store-specific extensions.</summary>
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    /// <summary>A paid purchase handed to IStoreListener.ProcessPurchase.</summary>
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    /// <summary>Starts Unity IAP.</summary>
    public static class UnityPurchasing
    {
        /// <summary>
        /// Registers the builder's products with the stand-in store and calls
        /// <c>listener.OnInitialized</c> at once (or <c>OnInitializeFailed(NoProductsAvailable)</c>
        /// when the builder has no products). Metadata is made up from each product id.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Products.Count == 0)
            {
                Debug.Log("UnityPurchasing: no products, initialization failed");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            var products = new List<Product>();
            foreach (ProductDefinition definition in builder.Products)
            {
                products.Add(new Product(definition, ProductMetadata.MadeUpFor(definition)));
            }
            var store = new TestStore(listener, builder.Module, new ProductCollection(products.ToArray()));
            Debug.Log("UnityPurchasing: initialized with " + products.Count + " products");
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The stand-in store: every purchase fails as unpaid (PaymentDeclined) unless a test approved
    /// it with StandardPurchasingModule.TestApprovePurchase. An approved purchase gets a transaction
    /// id and a Google Play receipt and goes to ProcessPurchase; if that answers Pending, the product
    /// stays pending until ConfirmPendingPurchase.
    /// </summary>
    internal sealed class TestStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private const string PackageName = "local.test.package";

        private static int transactionCount;

        private readonly IStoreListener listener;
        private readonly StandardPurchasingModule module;
        private readonly ProductCollection productCollection;
        private readonly HashSet<Product> pending = new HashSet<Product>();

        public TestStore(IStoreListener listener, StandardPurchasingModule module, ProductCollection products)
        {
            this.listener = listener;
            this.module = module;
            productCollection = products;
        }

        public ProductCollection products
        {
            get { return productCollection; }
        }

        public void InitiatePurchase(string productId)
        {
            Product product = productCollection.WithID(productId);
            if (product == null)
            {
                Debug.LogWarning("UnityPurchasing: unable to purchase unknown product with id " + productId);
                return;
            }
            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.LogWarning("UnityPurchasing: trying to purchase a null product");
                return;
            }
            if (productCollection.WithID(product.definition.id) != product || !product.availableToPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (pending.Contains(product))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            if (!StandardPurchasingModule.TakeApproval(product.definition))
            {
                Debug.Log("UnityPurchasing: purchase of " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            transactionCount++;
            product.transactionID = "GPA.0000-0000-0000-" + transactionCount.ToString("00000", CultureInfo.InvariantCulture);
            product.receipt = MakeReceipt(product);
            Debug.Log("UnityPurchasing: purchase of " + product.definition.id + " paid, transaction " + product.transactionID);

            pending.Add(product);
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
            {
                pending.Remove(product);
            }
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null && pending.Remove(product))
            {
                Debug.Log("UnityPurchasing: confirmed transaction " + product.transactionID);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T)
            {
                return (T)(object)this;
            }
            throw new ArgumentException("UnityPurchasing: no extension " + typeof(T).Name);
        }

        /// <summary>Restores nothing: the stand-in store keeps no earlier non-consumable purchases.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Unity IAP's receipt: {"Store","TransactionID","Payload"}, where for Google Play the payload
        /// is a JSON string {"json": purchase data, "signature": ...}. The purchase data is Google's
        /// (orderId, packageName, productId = the store-specific id, purchaseTime, purchaseState,
        /// purchaseToken); the signature is made locally (base64 of the data's SHA-256), since
        /// no Google key is at hand.
        /// </summary>
        private string MakeReceipt(Product product)
        {
            long purchaseTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            string purchaseToken = Guid.NewGuid().ToString("N");
            string purchaseData = "{"
                + Field("orderId", product.transactionID) + ","
                + Field("packageName", PackageName) + ","
                + Field("productId", product.definition.storeSpecificId) + ","
                + Quote("purchaseTime") + ":" + purchaseTime.ToString(CultureInfo.InvariantCulture) + ","
                + Quote("purchaseState") + ":0,"
                + Field("purchaseToken", purchaseToken)
                + "}";

            string signature;
            using (SHA256 sha = SHA256.Create())
            {
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(purchaseData)));
            }

            string payload = "{" + Field("json", purchaseData) + "," + Field("signature", signature) + "}";
            return "{"
                + Field("Store", module.StoreName) + ","
                + Field("TransactionID", product.transactionID) + ","
                + Field("Payload", payload)
                + "}";
        }

        private static string Field(string name, string value)
        {
            return Quote(name) + ":" + Quote(value);
        }

        private static string Quote(string value)
        {
            var builder = new StringBuilder("\"");
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            return builder.Append('"').ToString();
        }
    }
}
