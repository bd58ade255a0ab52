// Stand-in for Prime31's cross-platform in-app purchase wrapper (IAP, IAPProduct): on Android it
// goes through GoogleIAB, so purchases answer as GoogleIAB says (unpaid unless a test pays).
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public float price;
        public string currencyCode;
        public string displayPrice;

        public override string ToString()
        {
            return string.Format("<IAPProduct> {0} {1}", productId, displayPrice);
        }
    }

    public static class IAP
    {
        public static void init(string androidPublicKey)
        {
            GoogleIAB.init(androidPublicKey);
        }

        // Every product asked for exists, at a placeholder price.
        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            Console.WriteLine(string.Format("IAP.requestProductData {0}", string.Join(", ", androidSkus)));
            var products = new List<IAPProduct>();
            foreach (var sku in androidSkus)
            {
                var product = new IAPProduct();
                product.productId = sku;
                product.price = 1f;
                product.currencyCode = "USD";
                product.displayPrice = "$1.00";
                products.Add(product);
            }
            // The handler runs before this method returns, whereas the plug-in answers later, once
            // the store has replied.
            completionHandler(products);
        }

        public static void purchaseConsumableProduct(string productId, Action<bool, string, string> completionHandler)
        {
            GoogleIAB.purchaseProduct(productId, (success, receiptOrError, signature) =>
            {
                if (success)
                {
                    GoogleIAB.consumeProduct(productId);
                }
                completionHandler(success, receiptOrError, signature);
            });
        }

        public static void purchaseNonconsumableProduct(string productId, Action<bool, string, string> completionHandler)
        {
            GoogleIAB.purchaseProduct(productId, completionHandler);
        }
    }
}
