// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB, GoogleIABManager): billing is
// supported, but nobody pays: a purchase fails, unless a test has called SetNextPurchasePaid, which
// makes the next purchase (only that one) succeed with the receipt and signature given.
// Test hook: SetNextPurchaseError makes the next purchase fail with the store's error given.
using System;

namespace Prime31
{
    public static class GoogleIAB
    {
        static string paidReceipt;
        static string paidSignature;
        static string nextError;

        public static void SetNextPurchasePaid(string originalJson, string signature)
        {
            paidReceipt = originalJson;
            paidSignature = signature;
        }

        public static void SetNextPurchaseError(string error)
        {
            nextError = error;
        }

        internal static void init(string publicKey)
        {
            Console.WriteLine("GoogleIAB.init");
            GoogleIABManager.RaiseBillingSupported();
        }

        internal static void purchaseProduct(string sku, Action<bool, string, string> completionHandler)
        {
            if (nextError != null)
            {
                string error = nextError;
                nextError = null;
                Console.WriteLine(string.Format("GoogleIAB.purchaseProduct {0}: {1}", sku, error));
                completionHandler(false, error, null);
                return;
            }
            if (paidReceipt == null)
            {
                Console.WriteLine(string.Format("GoogleIAB.purchaseProduct {0}: not paid", sku));
                completionHandler(false, "Purchase failed: not paid", null);
                return;
            }
            string receipt = paidReceipt;
            string signature = paidSignature;
            paidReceipt = null;
            paidSignature = null;
            Console.WriteLine(string.Format("GoogleIAB.purchaseProduct {0}: paid", sku));
            completionHandler(true, receipt, signature);
        }

        public static void consumeProduct(string sku)
        {
            Console.WriteLine(string.Format("GoogleIAB.consumeProduct {0}", sku));
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;

        // Billing is always supported, so this is never raised.
        public static event Action<string> billingNotSupportedEvent
        {
            add { }
            remove { }
        }

        internal static void RaiseBillingSupported()
        {
            if (billingSupportedEvent != null)
            {
                billingSupportedEvent();
            }
        }
    }
}
