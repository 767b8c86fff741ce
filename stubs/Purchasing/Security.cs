// Stand-in for the engine's purchase receipt validation and its obfuscated store keys: the keys hold no data, and a receipt passes only when a test approved it through TestStore.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public enum GooglePurchaseState { Purchased }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string transactionID { get; internal set; }
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string purchaseToken { get; internal set; }
        public GooglePurchaseState purchaseState { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string transactionID { get; internal set; }
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
        public int quantity { get; internal set; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys and bundle id are ignored here; the real validator uses them to check receipt
        /// signatures and the app's identity.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (unityIAPReceipt == null || !TestStore.receipts.TryGetValue(unityIAPReceipt, out var r) || !r.valid)
                throw new IAPSecurityException("Receipt could not be validated");
            // A Google Play receipt comes back whatever the platform, whereas the real validator
            // returns Apple receipts for App Store purchases.
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt { productID = r.productId, transactionID = r.transactionId, purchaseToken = r.transactionId, purchaseDate = DateTime.UtcNow, purchaseState = GooglePurchaseState.Purchased }
            };
        }
    }
}
