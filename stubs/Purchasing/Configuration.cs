// Library stand-in: Unity IAP (UnityEngine.Purchasing) configuration types, written from their callers in src.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>Store name used in store-specific product ids.</summary>
    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    /// <summary>Store name used in store-specific product ids and in receipts.</summary>
    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>Store-specific ids of one product: store name to the id the store knows it by.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> idsByStore = new Dictionary<string, string>();

        /// <summary>Uses <paramref name="id"/> as the product's id in each of <paramref name="stores"/>.</summary>
        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idsByStore[store] = id;
            }
        }

        internal string GetIdForStore(string store, string fallback)
        {
            string id;
            return idsByStore.TryGetValue(store, out id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return idsByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The purchasing module. The stand-in acts as the Google Play store of a test device: it lists
    /// the products it is given and every purchase fails as unpaid, except one a test approved with
    /// <see cref="TestApprovePurchase"/>.
    /// </summary>
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;
        private static readonly List<string> approvedPurchases = new List<string>();

        private StandardPurchasingModule()
        {
        }

        /// <summary>The store this module talks to; receipts name it.</summary>
        internal string StoreName
        {
            get { return GooglePlay.Name; }
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }

        /// <summary>
        /// Test hook, not part of Unity IAP: the next InitiatePurchase of the product with this id
        /// (its product id or its store-specific id) is paid, and reaches
        /// IStoreListener.ProcessPurchase with a Google Play receipt. Each call approves one purchase.
        /// </summary>
        public static void TestApprovePurchase(string productId)
        {
            approvedPurchases.Add(productId);
        }

        /// <summary>Takes one approval for the product, if a test gave one.</summary>
        internal static bool TakeApproval(ProductDefinition definition)
        {
            int index = approvedPurchases.IndexOf(definition.id);
            if (index < 0)
            {
                index = approvedPurchases.IndexOf(definition.storeSpecificId);
            }
            if (index < 0)
            {
                return false;
            }
            approvedPurchases.RemoveAt(index);
            return true;
        }
    }

    /// <summary>The products to register with the store.</summary>
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            Module = module;
        }

        internal StandardPurchasingModule Module { get; private set; }

        internal List<ProductDefinition> Products
        {
            get { return products; }
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        /// <summary>
        /// Adds a product. Its store-specific id is the one <paramref name="storeIDs"/> gives for
        /// the module's store, or <paramref name="id"/> when none is given. A second product with
        /// the same id replaces the first.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeSpecificId = storeIDs == null ? id : storeIDs.GetIdForStore(Module.StoreName, id);
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }
}
