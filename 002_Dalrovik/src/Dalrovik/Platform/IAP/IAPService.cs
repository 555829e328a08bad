/*
 * Wraps a native in-app purchase service, reached through a pointer given to the constructor, and
 * exposes each native "game" entry point as a C# method. Request-style calls create a
 * ServiceResponseHandle and pass its pointer and a static callback to native code. They return the
 * ServiceResponse at once, and it is fulfilled when native code calls back. Query-style calls pin
 * a Tuple with a GCHandle, let a callback fill it during the native call, then free the handle and
 * read the result. Lists arrive as JSON byte buffers that Json.NET deserializes, and scalar
 * queries return ints that become bool or enum values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Dalrovik.Platform.Core;
using AOT;
using Dalrovik.Platform.Extensions;


namespace Dalrovik.Platform.IAP {
    /// <summary>
    /// Service that allows the game to make In-App Purchases.
    /// </summary>
    public sealed class IAPService : IIAPService {
        /// <summary>
        /// The id of the service. This is "iap".
        /// </summary>
        public static string ServiceId { get { return "iap"; } }

        /// <summary>
        /// Opaque native pointer passed as the first argument of every native call here; it is set
        /// once in the constructor and never changed afterwards.
        /// </summary>
        private IntPtr m_nativeServicePtr;

        /// <summary>
        /// The pointer is stored without any check, so a zero pointer is forwarded unchanged to
        /// every native call.
        /// </summary>
        public IAPService(IntPtr nativeServicePtr) {
            m_nativeServicePtr = nativeServicePtr;
        }

        [DllImport ("game", EntryPoint = "BFIAPSetPlatformProductDescription")]
        private static extern void BFIAPSetPlatformProductDescription (IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callabck, string jsonString);
        /// <summary>
        /// Sends the whole list as one JSON string. Each ProductDescription is written with its
        /// numeric JsonProperty keys, so Name goes out as "1", ProductId as "2", Type as "3" and
        /// Price as "4". The outcome arrives later through OnResponseCallback.
        /// </summary>
        public ServiceResponse<IAPResponseCode> SetPlatformProductDescription (List<ProductDescription> productInfo) {
            // The pointer of this handle is what native code hands back to the callback, which is
            // how the reply finds this response object.
            var serviceHandle = new ServiceResponseHandle<IAPResponseCode> ();
            var jsonString = JsonConvert.SerializeObject (productInfo);
            BFIAPSetPlatformProductDescription (m_nativeServicePtr, serviceHandle.GCHandleAsIntPtr, OnResponseCallback, jsonString);
            return serviceHandle.ServiceResponse;
        }

        [DllImport ("game", EntryPoint = "BFIAPPurchaseProduct")]
        private static extern void BFIAPPurchaseProduct (IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callabck, string productName);
        /// <summary>
        /// Returns immediately; the error code is set on the response only when native code invokes
        /// OnResponseCallback with this handle.
        /// </summary>
        public ServiceResponse<IAPResponseCode> PurchaseProduct (string productName) {
            var serviceHandle = new ServiceResponseHandle<IAPResponseCode> ();
            BFIAPPurchaseProduct (m_nativeServicePtr, serviceHandle.GCHandleAsIntPtr, OnResponseCallback, productName);
            return serviceHandle.ServiceResponse;
        }

        [DllImport ("game", EntryPoint = "BFIAPPurchaseSubscription")]
        private static extern void BFIAPPurchaseSubscription (IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callabck, string productName);
        /// <summary>
        /// Same request pattern as PurchaseProduct, only routed to the subscription entry point.
        /// </summary>
        public ServiceResponse<IAPResponseCode> PurchaseSubscription (string productName) {
            var serviceHandle = new ServiceResponseHandle<IAPResponseCode> ();
            BFIAPPurchaseSubscription (m_nativeServicePtr, serviceHandle.GCHandleAsIntPtr, OnResponseCallback, productName);
            return serviceHandle.ServiceResponse;
        }

        /// <summary>
        /// Callback shape for subscription replies: an error plus a byte count and a pointer to
        /// that many bytes of JSON.
        /// </summary>
        private delegate void OnSubcriptionsResponseDelegate (IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes);
        [DllImport ("game", EntryPoint = "BFIAPGetSubscriptions")]
        private static extern void BFIAPGetSubscriptions (IntPtr nativeServicePtr, IntPtr handle, OnSubcriptionsResponseDelegate callabck);
        /// <summary>
        /// The response carries both the error and the subscription list once
        /// OnSubcriptionsResponseCallback runs.
        /// </summary>
        public ServiceResponse<IAPResponseCode, List<Subscription>> GetSubscriptions () {
            var serviceHandle = new ServiceResponseHandle<IAPResponseCode, List<Subscription>> ();
            BFIAPGetSubscriptions (m_nativeServicePtr, serviceHandle.GCHandleAsIntPtr, OnSubcriptionsResponseCallback);
            return serviceHandle.ServiceResponse;
        }

        /// <summary>
        /// Shared callback shape for the six requests that report only an error:
        /// SetPlatformProductDescription, PurchaseProduct, PurchaseSubscription, ProcessPurchases,
        /// RestorePurchases and RefreshProducts.
        /// </summary>
        private delegate void OnResponseDelegate (IntPtr handle, PlatformErrorInternal error);
        /// <summary>
        /// Static and marked MonoPInvokeCallback so an AOT runtime can emit a native entry point
        /// for it; only such static methods can be handed to native code as function pointers
        /// there.
        /// </summary>
        [MonoPInvokeCallback (typeof (OnResponseDelegate))]
        private static void OnResponseCallback (IntPtr handle, PlatformErrorInternal error) {
            // Turns the pointer given at request time back into its ServiceResponseHandle; when
            // the lookup yields null, the reply is ignored.
            var serviceResponseHandle = ServiceResponseHandle<IAPResponseCode>.ServiceResponseHandleFromIntPtr (handle);
            if (serviceResponseHandle != null) {
                serviceResponseHandle.Fulfill (PlatformError<IAPResponseCode>.MakeFromInternal (error));
            }
        }

        /// <summary>
        /// Callback shape for purchase queries: a byte count and a pointer to a JSON array of
        /// PurchasedProduct, with no error value.
        /// </summary>
        private delegate void OnPurchasedProductsDelegate (IntPtr handle, int jsonBytesLength, IntPtr jsonBytes);
        [MonoPInvokeCallback (typeof (OnPurchasedProductsDelegate))]
        private static void OnPurchasedProductsCallback (IntPtr handle, int jsonBytesLength, IntPtr jsonBytes) {
            GCHandle gcHandle;
            // GetGCHandle turns the raw pointer back into the handle the caller allocated; when it
            // reports false, nothing is written and the caller keeps its initial empty list.
            if (handle.GetGCHandle (out gcHandle)) {
                var productsTuple = (Core.Tuple<List<PurchasedProduct>>)gcHandle.Target;
                // A zero length leaves Item1 as the empty list the caller created, so having no
                // purchases shows up as an empty list.
                if (jsonBytesLength > 0) {
                    var productsJson = jsonBytes.IntPtrByteArrayToString (jsonBytesLength);
                    productsTuple.Item1 = JsonConvert.DeserializeObject<List<PurchasedProduct>> (productsJson);
                }
            }
        }

        /// <summary>
        /// Unlike the query callbacks, this one fulfils the response whenever the handle is found,
        /// whatever the error says.
        /// </summary>
        [MonoPInvokeCallback (typeof (OnSubcriptionsResponseDelegate))]
        private static void OnSubcriptionsResponseCallback (IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes) {
            var serviceResponseHandle = ServiceResponseHandle<IAPResponseCode, List<Subscription>>.ServiceResponseHandleFromIntPtr (handle);
            if (serviceResponseHandle != null) {

                var subscriptions = (List<Subscription>)null;
                // For example, length 0 fulfils with an empty list, while a positive length
                // replaces it with the deserialized JSON.
                if (jsonBytesLength > 0) {
                    var subscriptionsJson = jsonBytes.IntPtrByteArrayToString (jsonBytesLength);
                    subscriptions = JsonConvert.DeserializeObject<List<Subscription>> (subscriptionsJson);
                }
                else {
                    subscriptions = new List<Subscription> ();
                }

                serviceResponseHandle.Fulfill (PlatformError<IAPResponseCode>.MakeFromInternal (error), subscriptions);
            }
        }

        [DllImport ("game", EntryPoint = "BFIAPConsumeOutstandingPurchases")]
        private static extern void BFIAPConsumeOutstandingPurchases (IntPtr nativeServicePtr, IntPtr handle, OnPurchasedProductsDelegate callback, int productState);
        /// <summary>
        /// Blocking query: the tuple is pinned, its pointer goes to native code with
        /// OnPurchasedProductsCallback, and Item1 is read as soon as the native call returns. The
        /// callback therefore has to run inside the native call, because the handle is already
        /// freed afterwards. ProductState travels as its int value.
        /// </summary>
        public List<PurchasedProduct> ConsumeOutstandingPurchases (ProductState productState) {
            var productsTuple = Core.Tuple.Create (new List<PurchasedProduct> ());
            var gcHandle = GCHandle.Alloc (productsTuple);
            BFIAPConsumeOutstandingPurchases (m_nativeServicePtr, (IntPtr)gcHandle, OnPurchasedProductsCallback, (int)productState);
            // Freeing the handle before reading is fine here, because the local variable keeps the
            // tuple itself reachable.
            gcHandle.Free ();
            return productsTuple.Item1;
        }

        [DllImport ("game", EntryPoint = "BFIAPConsumePurchase")]
        private static extern void BFIAPConsumePurchase (IntPtr nativeServicePtr, IntPtr handle, OnPurchasedProductsDelegate callback, string productName, int productState);
        /// <summary>
        /// Uses the same list-filling callback as the other purchase queries and keeps only the
        /// first entry. For example, two reported entries return the first one, and an empty list
        /// returns null.
        /// </summary>
        public PurchasedProduct ConsumePurchase (string productName, ProductState productState) {
            var productsTuple = Core.Tuple.Create (new List<PurchasedProduct> ());
            var gcHandle = GCHandle.Alloc (productsTuple);
            BFIAPConsumePurchase (m_nativeServicePtr, (IntPtr)gcHandle, OnPurchasedProductsCallback, productName, (int)productState);
            gcHandle.Free ();
            PurchasedProduct purchasedProduct = null;
            if (productsTuple.Item1.Count > 0) {
                purchasedProduct = productsTuple.Item1 [0];
            }
            return purchasedProduct;
        }

        [DllImport ("game", EntryPoint = "BFIAPConsumePurchases")]
        private static extern void BFIAPConsumePurchases (IntPtr nativeServicePtr, IntPtr handle, OnPurchasedProductsDelegate callback, string productName, int productState);
        /// <summary>
        /// Same as ConsumePurchase, but returns every entry native code reported for the name
        /// instead of only the first.
        /// </summary>
        public List<PurchasedProduct> ConsumePurchases (string productName, ProductState productState) {
            var productsTuple = Core.Tuple.Create (new List<PurchasedProduct> ());
            var gcHandle = GCHandle.Alloc (productsTuple);
            BFIAPConsumePurchases (m_nativeServicePtr, (IntPtr)gcHandle, OnPurchasedProductsCallback, productName, (int)productState);
            gcHandle.Free ();
            return productsTuple.Item1;
        }

        [DllImport ("game", EntryPoint = "BFIAPGetUnconsumedPurchases")]
        private static extern void BFIAPGetUnconsumedPurchases (IntPtr nativeServicePtr, IntPtr handle, OnPurchasedProductsDelegate callback, int productState);
        /// <summary>
        /// Lists purchases for the given state through the same blocking pattern and callback as
        /// the consume methods.
        /// </summary>
        public List<PurchasedProduct> GetUnconsumedPurchases (ProductState productState) {
            var productsTuple = Core.Tuple.Create (new List<PurchasedProduct> ());
            var gcHandle = GCHandle.Alloc (productsTuple);
            BFIAPGetUnconsumedPurchases (m_nativeServicePtr, (IntPtr)gcHandle, OnPurchasedProductsCallback, (int)productState);
            gcHandle.Free ();
            return productsTuple.Item1;
        }

        /// <summary>
        /// Callback shape for names: a count and a pointer to an array of that many C string
        /// pointers.
        /// </summary>
        private delegate void GetProductNamesDelegate (IntPtr handle, int namesLength, IntPtr names);
        [MonoPInvokeCallback (typeof (GetProductNamesDelegate))]
        private static void GetProductNamesCallback (IntPtr handle, int namesLength, IntPtr names) {
            GCHandle gcHandle;
            if (handle.GetGCHandle (out gcHandle)) {
                var namesTuple = (Core.Tuple<List<string>>)gcHandle.Target;
                // Names are appended to the caller's list, so a zero count leaves it empty.
                if (namesLength > 0) {
                    var namesArray = new IntPtr [namesLength];
                    // Copies the pointer array out of native memory first. For example,
                    // namesLength 3 copies three IntPtr values, then each is read as a
                    // null-terminated ANSI string and added in array order.
                    Marshal.Copy (names, namesArray, 0, namesLength);
                    foreach (var namePtr in namesArray) {
                        var name = Marshal.PtrToStringAnsi (namePtr);
                        namesTuple.Item1.Add (name);
                    }
                }
            }
        }

        [DllImport ("game", EntryPoint = "BFIAPGetProductNames")]
        private static extern int BFIAPGetProductNames (IntPtr nativeServicePtr, IntPtr handle, GetProductNamesDelegate callback);
        /// <summary>
        /// Blocking query that relies on GetProductNamesCallback running inside the native call; it
        /// returns an empty list when no names are reported.
        /// </summary>
        public List<string> GetProductNames () {
            var namesTuple = Core.Tuple.Create (new List<string> ());
            var gcHandle = GCHandle.Alloc (namesTuple);
            BFIAPGetProductNames (m_nativeServicePtr, (IntPtr)gcHandle, GetProductNamesCallback);
            gcHandle.Free ();
            return namesTuple.Item1;
        }

        /// <summary>
        /// Callback shape shared by GetProduct and GetProducts: a byte count and a pointer to a
        /// JSON array of Product.
        /// </summary>
        private delegate void GetProductsDelegate (IntPtr handle, int jsonBytesLength, IntPtr jsonBytes);
        [MonoPInvokeCallback (typeof (GetProductsDelegate))]
        private static void GetProductsCallback (IntPtr handle, int jsonBytesLength, IntPtr jsonBytes) {
            GCHandle gcHandle;
            if (handle.GetGCHandle (out gcHandle)) {
                var productsTuple = (Core.Tuple<List<Product>>)gcHandle.Target;
                if (jsonBytesLength > 0) {
                    var productsJson = jsonBytes.IntPtrByteArrayToString (jsonBytesLength);
                    // The deserialized list replaces the caller's list; with zero bytes, the
                    // caller's empty list remains.
                    productsTuple.Item1 = JsonConvert.DeserializeObject<List<Product>> (productsJson);
                }
            }
        }

        [DllImport ("game", EntryPoint = "BFIAPGetProduct")]
        private static extern int BFIAPGetProduct (IntPtr nativeServicePtr, IntPtr handle, GetProductsDelegate callback, string productName);
        /// <summary>
        /// Reuses the list callback and returns the first Product, or null when the list is empty.
        /// </summary>
        public Product GetProduct (string productName) {
            var productsTuple = Core.Tuple.Create (new List<Product> ());
            var gcHandle = GCHandle.Alloc (productsTuple);
            BFIAPGetProduct (m_nativeServicePtr, (IntPtr)gcHandle, GetProductsCallback, productName);
            gcHandle.Free ();

            if (0 < productsTuple.Item1.Count) {
                return productsTuple.Item1 [0];
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Returns the whole list filled by GetProductsCallback, which is empty when native code
        /// sends zero bytes.
        /// </summary>
        [DllImport ("game", EntryPoint = "BFIAPGetProducts")]
        private static extern int BFIAPGetProducts (IntPtr nativeServicePtr, IntPtr handle, GetProductsDelegate callback);
        public List<Product> GetProducts () {
            var productsTuple = Core.Tuple.Create (new List<Product> ());
            var gcHandle = GCHandle.Alloc (productsTuple);
            BFIAPGetProducts (m_nativeServicePtr, (IntPtr)gcHandle, GetProductsCallback);
            gcHandle.Free ();
            return productsTuple.Item1;
        }


        [DllImport ("game", EntryPoint = "BFIAPNumberPurchasedForProduct")]
        private static extern int BFIAPNumberPurchasedForProduct (IntPtr nativeServicePtr, string productName, int productState);
        /// <summary>
        /// Direct synchronous query with no callback; the count comes straight from native code for
        /// the given name and state.
        /// </summary>
        public int NumberPurchasedForProduct (string productName, ProductState productState) {
            return BFIAPNumberPurchasedForProduct (m_nativeServicePtr, productName, (int)productState);
        }

        [DllImport ("game", EntryPoint = "BFIAPTotalNumberOfProductPurchased")]
        private static extern int BFIAPTotalNumberOfProductPurchased (IntPtr nativeServicePtr, int productState);
        /// <summary>
        /// Same as NumberPurchasedForProduct, but counted over all products for the given state.
        /// </summary>
        public int TotalNumberOfProductsPurchased (ProductState productState) {
            return BFIAPTotalNumberOfProductPurchased (m_nativeServicePtr, (int)productState);
        }

        [DllImport ("game", EntryPoint = "BFIAPHasPurchasesThatNeedProcessing")]
        private static extern void BFIAPHasPurchasesThatNeedProcessing (IntPtr nativeServicePtr, IntPtr handle, OnHasPurchasesThatNeedProcessingResponseDelegate callback);

        /// <summary>
        /// Callback shape carrying an error and an int flag, which the callback converts with
        /// ToBool.
        /// </summary>
        private delegate void OnHasPurchasesThatNeedProcessingResponseDelegate (IntPtr handle, PlatformErrorInternal error, int result);
        [MonoPInvokeCallback (typeof (OnHasPurchasesThatNeedProcessingResponseDelegate))]
        private static void OnHasPurchasesThatNeedProcessingResponseCallback (IntPtr handle, PlatformErrorInternal error, int result) {
            var serviceResponseHandle = ServiceResponseHandle<IAPResponseCode, bool>.ServiceResponseHandleFromIntPtr (handle);
            if (serviceResponseHandle != null) {
                serviceResponseHandle.Fulfill (PlatformError<IAPResponseCode>.MakeFromInternal (error), result.ToBool ());
            }
        }
        /// <summary>
        /// Asynchronous like the purchase requests; the bool arrives together with the error when
        /// OnHasPurchasesThatNeedProcessingResponseCallback runs.
        /// </summary>
        public ServiceResponse<IAPResponseCode, bool> HasPurchasesThatNeedProcessing () {
            var serviceHandle = new ServiceResponseHandle<IAPResponseCode, bool> ();
            BFIAPHasPurchasesThatNeedProcessing (m_nativeServicePtr, serviceHandle.GCHandleAsIntPtr, OnHasPurchasesThatNeedProcessingResponseCallback);
            return serviceHandle.ServiceResponse;
        }

        [DllImport ("game", EntryPoint = "BFIAPProcessPurchases")]
        private static extern void BFIAPProcessPurchases (IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback);
        /// <summary>
        /// Request-style call reported through OnResponseCallback, like RestorePurchases and
        /// RefreshProducts.
        /// </summary>
        public ServiceResponse<IAPResponseCode> ProcessPurchases () {
            var serviceHandle = new ServiceResponseHandle<IAPResponseCode> ();
            BFIAPProcessPurchases (m_nativeServicePtr, serviceHandle.GCHandleAsIntPtr, OnResponseCallback);
            return serviceHandle.ServiceResponse;
        }

        [DllImport ("game", EntryPoint = "BFIAPCanPurchase")]
        private static extern int BFIAPCanPurchase (IntPtr nativeServicePtr);
        /// <summary>
        /// Synchronous; the native int goes through ToBool, the same conversion HasProducts uses.
        /// </summary>
        public bool CanPurchase () {
            return BFIAPCanPurchase (m_nativeServicePtr).ToBool ();
        }

        [DllImport ("game", EntryPoint = "BFIAPHasProducts")]
        private static extern int BFIAPHasProducts (IntPtr nativeServicePtr);
        public bool HasProducts () {
            return BFIAPHasProducts (m_nativeServicePtr).ToBool ();
        }

        [DllImport ("game", EntryPoint = "BFIAPClearPurchaseHistory")]
        private static extern void BFIAPClearPurchaseHistory (IntPtr nativeServicePtr);
        /// <summary>
        /// Synchronous call that reports neither a result nor an error back.
        /// </summary>
        public void ClearPurchaseHistory () {
            BFIAPClearPurchaseHistory (m_nativeServicePtr);
        }

        [DllImport ("game", EntryPoint = "BFIAPRestorePurchases")]
        private static extern void BFIAPRestorePurchases (IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback);
        public ServiceResponse<IAPResponseCode> RestorePurchases () {
            var serviceHandle = new ServiceResponseHandle<IAPResponseCode> ();
            BFIAPRestorePurchases (m_nativeServicePtr, serviceHandle.GCHandleAsIntPtr, OnResponseCallback);
            return serviceHandle.ServiceResponse;
        }

        [DllImport ("game", EntryPoint = "BFIAPRefreshProducts")]
        private static extern void BFIAPRefreshProducts (IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback);
        public ServiceResponse<IAPResponseCode> RefreshProducts () {
            var serviceHandle = new ServiceResponseHandle<IAPResponseCode> ();
            BFIAPRefreshProducts (m_nativeServicePtr, serviceHandle.GCHandleAsIntPtr, OnResponseCallback);
            return serviceHandle.ServiceResponse;
        }

        /// <summary>
        /// Callback shape whose native string argument is marshaled into a managed string for the
        /// callback.
        /// </summary>
        private delegate void OnGetRestoreKeyDelegate (IntPtr handle, string restoreKey);
        [MonoPInvokeCallback (typeof (OnGetRestoreKeyDelegate))]
        private static void OnGetRestoreKeyCallback (IntPtr handle, string restoreKey) {
            GCHandle gcHandle;
            if (handle.GetGCHandle (out gcHandle)) {
                var restoreKeyTuple = (Core.Tuple<string>)gcHandle.Target;
                // Overwrites the caller's initial value; if the handle lookup fails, GetRestoreKey
                // returns string.Empty.
                restoreKeyTuple.Item1 = restoreKey;
            }
        }

        [DllImport ("game", EntryPoint = "BFIAPGetRestoreKey")]
        private static extern void BFIAPGetRestoreKey (IntPtr nativeServicePtr, IntPtr handle, OnGetRestoreKeyDelegate callback);
        public string GetRestoreKey () {
            // Starts from string.Empty, so a callback that never writes leaves string.Empty as the
            // result.
            var namesTuple = Core.Tuple.Create (string.Empty);
            var gcHandle = GCHandle.Alloc (namesTuple);
            BFIAPGetRestoreKey (m_nativeServicePtr, (IntPtr)gcHandle, OnGetRestoreKeyCallback);
            gcHandle.Free ();
            return namesTuple.Item1;
        }

        [DllImport ("game", EntryPoint = "BFIAPSetPurchaseMode")]
        private static extern PlatformErrorInternal BFIAPSetPurchaseMode (IntPtr nativeServicePtr, int purchaseMode);
        /// <summary>
        /// Synchronous; the native call returns the error struct by value, MakeFromInternal
        /// converts it, and the mode travels as its int value.
        /// </summary>
        public PlatformError<IAPResponseCode> SetPurchaseMode (IAPPurchaseMode purchaseMode) {
            var error = BFIAPSetPurchaseMode (m_nativeServicePtr, (int)purchaseMode);
            return PlatformError<IAPResponseCode>.MakeFromInternal (error);
        }

        [DllImport ("game", EntryPoint = "BFIAPGetPurchaseMode")]
        private static extern int BFIAPGetPurchaseMode (IntPtr nativeServicePtr);
        /// <summary>
        /// The native int is cast straight to IAPPurchaseMode, so a value outside the enum comes
        /// back as an unnamed enum value rather than raising an exception.
        /// </summary>
        public IAPPurchaseMode GetPurchaseMode () {
            return (IAPPurchaseMode)BFIAPGetPurchaseMode (m_nativeServicePtr);
        }
    }
}
