using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using System.Security.Cryptography;
using System.Text;

namespace DalriVex.Center
{
    public class SGIAP : MonoBehaviour
    {
        static SGIAP instance;
        Dictionary<string, IAPProduct> storeProducts;

        public delegate void DBuyResult(bool result, IAPProduct product, string error);

        public delegate void DExternalCheckPayment(IAPProduct product, string storeReceiptOrError, string storeSignature, System.Action<bool> callback);

        #region Getting products

        void Awake()
        {
            instance = this;

            SGIAP.checkPaymentFunction = VerifyAndroid;

            #if UNITY_ANDROID && !UNITY_WINDOWS_PHONE
			Action successInit = null;
			Action<string> errorInit = null;
			
			successInit = () =>
			{
				GoogleIABManager.billingSupportedEvent -= successInit;
				StartCoroutine(RequestProductDataCoroutine());
			};
			
			errorInit = (error) =>
			{
				GoogleIABManager.billingNotSupportedEvent -= errorInit;
				Debug.LogWarning("Biling is not supported on this device");
			};

			GoogleIABManager.billingSupportedEvent += successInit;
			GoogleIABManager.billingNotSupportedEvent += errorInit;

			IAP.init(SGCenter.instance.iapSettings.android.publicKey);
			#endif
        }

        IEnumerator RequestProductDataCoroutine()
        {
            while (storeProducts == null)
            {
                if (!requestingProductData)
                {
                    RequestProductData();
                }

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return new WaitForSeconds(30);
                }
                else
                {
                    yield return new WaitForSeconds(10);
                }
            }
        }

        bool requestingProductData = false;
        void RequestProductData(Action<List<IAPProduct>> callback = null)
        {
            #if UNITY_ANDROID
            #pragma warning disable 
            var products = SGCenter.instance.iapSettings.products;
            var productIdsAndroid = products.Select(p => SGCenter.instance.iapSettings.android.bundleName + "."+p).ToArray();
            var productIdsIos = products.Select(p => SGCenter.instance.iapSettings.ios.bundleName + "."+p).ToArray();

			requestingProductData = true;

            Debug.Log("Requesting products...");
			IAP.requestProductData(productIdsIos, productIdsAndroid, storeProducts =>
			{
				if (storeProducts == null)
					Debug.LogWarning("Couldn't retrieve IAP from store");
				else
				{
					this.storeProducts = new Dictionary<string, IAPProduct>();

					foreach (var iap in storeProducts)
					{
						this.storeProducts.Add(iap.productId, iap);
					}

					Debug.Log("Products received: " + storeProducts.Count);
				}

				requestingProductData = false;

				if (callback != null) callback(storeProducts);
			});
            #endif
        }



        static string GetProductId(string name)
        {
            return SGCenter.instance.iapSettings.android.bundleName + "." + name;
        }

        public static IAPProduct GetProduct(string name)
        {
            if (instance.storeProducts == null)
                return null;

            if (!instance.storeProducts.ContainsKey(GetProductId(name)))
                return null;

            return instance.storeProducts[GetProductId(name)];
        }

        public static IEnumerable<IAPProduct> GetProducts()
        {
            if (instance.storeProducts == null)
                return null;

            return instance.storeProducts.Values;
        }

        public static string GetPrice(string name, string fallbackPrice = "")
        {
            var product = GetProduct(name);
            if (product == null) return fallbackPrice;
            return product.displayPrice;
        }

        #endregion


        #region Buy

        public static void Buy(string productName, bool consumable, DBuyResult callback, string zone = "default")
        {
            var product = GetProduct(productName);

            if (product == null)
            {
                instance.RequestProductData(storeProducts =>
                {
                    if (storeProducts == null)
                    {
                        Debug.LogError("Purchase fail. Still no connection for " + productName);
		                if (callback != null) 
		                {
		                    callback(false, null, "No connection");
		                }
                    }
                    else
                    {
                        product = GetProduct(productName);
                        if (product == null) throw new Exception("Couldn't find product " + productName);
                        Buy(GetProduct(productName), consumable, callback, zone);
                    }
                });
            }
            else
            {
                Buy(product, consumable, callback, zone);
            }
        }

        public static void Buy(IAPProduct product, bool consumable, DBuyResult callback, string zone = "default")
        {
            if (product == null) throw new System.NullReferenceException("product cannot be null");
            var productIds = new string[] { product.productId };
            IAP.requestProductData(productIds, productIds, result =>
            {
                ApplyItem(product, consumable, callback, zone);
            });
        }

        static void ApplyItem(IAPProduct product, bool consumable, DBuyResult callback, string zone = "")
        {
            System.Action<bool, string, string> applyItemCallback = (result, receiptOrError, signature) =>
            {
				if (result)
				{
					SGAnalytics.NewBusinessEvent(product, zone);
                    checkPaymentFunction(product, receiptOrError, signature, purchaseResult =>
                    {
                        if (purchaseResult)
                        {
                            callback(true, product, null);
                        }
                        else
                        {
                            Debug.LogWarning(string.Format("Cheating IAP attempt with {0}", product));
                            callback(false, product, "Spoofed transaction");
                        }
                    });
                }
                else
                {
                    if (consumable && receiptOrError.IndexOf("Item Already Owned") >= 0 )
					{
						//. try to consume
						GoogleIAB.consumeProduct(product.productId);
						callback(false, product, receiptOrError);
					}
					else
					callback(false, product, receiptOrError);
                }
            };

            if (consumable)
                IAP.purchaseConsumableProduct(product.productId, applyItemCallback);
            else
                IAP.purchaseNonconsumableProduct(product.productId, applyItemCallback);
        }
        #endregion

        #region restore purchases

        public delegate void DRestoreResult(IAPProduct product);

        public static void RestoreTransactions(DRestoreResult callback)
        {
			#if UNITY_IPHONE && !UNITY_WINDOWS_PHONE
			IAP.restoreCompletedTransactions(result =>
			{
				foreach(var item in result)
				{
					ApplyItem(item, true, (res, product, error) =>
					{
						if (res == false)
						{
							Debug.LogWarning(string.Format("Restore fail for product {0}. {1}", product, error));
						}
						else
						{
							callback(product);
						}
					});
				}
			});	
			#endif

            // Nothing here for Android
        }
        #endregion
		#region Receipt Validation
	
		public static DExternalCheckPayment checkPaymentFunction;

		static void VerifyAndroid(IAPProduct product, string storeReceipt, string storeSignature, System.Action<bool> callback)
		{	
			var key = PEMKeyLoader.CryptoServiceProviderFromPublicKeyInfo(SGCenter.instance.iapSettings.android.publicKey);
			var publicKey = key.ToXmlString(false);
		
			bool result = false;
			try
			{
				var rsa = new RSACryptoServiceProvider();
				rsa.FromXmlString(publicKey);
				byte[] signatureBytes = Convert.FromBase64String(storeSignature);
				SHA1Managed sha = new SHA1Managed();
				byte[] data = Encoding.UTF8.GetBytes(storeReceipt);
				result = rsa.VerifyData(data, sha, signatureBytes);
			}
			catch (Exception e)
			{
				Debug.LogError("Error in SGIAP.VerifyGoogle(): " + e.Message + " " + e.StackTrace);
			}

			callback(result);
		}
		
		#endregion
    }
}
