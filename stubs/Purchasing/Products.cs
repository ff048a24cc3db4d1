// Library stand-in: Unity IAP (UnityEngine.Purchasing) product types, written from their callers in src.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    /// <summary>A product's ids and type.</summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }

        public ProductType type { get; private set; }
    }

    /// <summary>The store's description of a product.</summary>
    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }

        public string localizedTitle { get; private set; }

        public string localizedDescription { get; private set; }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }

        /// <summary>
        /// The stand-in cannot know real prices: it makes up a USD price from the product id (the
        /// same id always gets the same price, one of a few usual price points).
        /// </summary>
        internal static ProductMetadata MadeUpFor(ProductDefinition definition)
        {
            decimal[] pricePoints = { 0.99m, 1.99m, 4.99m, 9.99m, 19.99m, 49.99m, 99.99m };
            uint hash = 2166136261;
            foreach (char c in definition.id)
            {
                hash = (hash ^ c) * 16777619;
            }
            decimal price = pricePoints[hash % (uint)pricePoints.Length];
            string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            return new ProductMetadata(priceString, definition.id, "Test product " + definition.id, "USD", price);
        }
    }

    /// <summary>A product as the store knows it, with the receipt of its last purchase.</summary>
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; internal set; }

        /// <summary>Id of the last purchase's transaction; null before any paid purchase.</summary>
        public string transactionID { get; internal set; }

        /// <summary>The last purchase's receipt in Unity IAP's JSON format; null before any paid purchase.</summary>
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        public override string ToString()
        {
            return definition.id;
        }
    }

    /// <summary>The products the store was initialized with.</summary>
    public class ProductCollection
    {
        private readonly Product[] products;
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal ProductCollection(Product[] products)
        {
            this.products = products;
            foreach (Product product in products)
            {
                byId[product.definition.id] = product;
            }
        }

        public Product[] all
        {
            get { return products; }
        }

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id)
        {
            Product product;
            return id != null && byId.TryGetValue(id, out product) ? product : null;
        }
    }
}
