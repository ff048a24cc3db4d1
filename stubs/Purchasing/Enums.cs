// Library stand-in: Unity IAP (UnityEngine.Purchasing) enums, written from their callers in src.
namespace UnityEngine.Purchasing
{
    /// <summary>How a product is consumed.</summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    /// <summary>Why UnityPurchasing.Initialize failed.</summary>
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    /// <summary>Why a purchase failed.</summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    /// <summary>What IStoreListener.ProcessPurchase answers: finished now, or later by ConfirmPendingPurchase.</summary>
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
