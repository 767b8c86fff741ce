using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;
using System.Collections.Generic;
using SelriNex.Unity;
using SelriNex.Unity.Helpers;

/// <summary>
/// Registers the configured products with Unity IAP, validates each purchase receipt locally,
/// grants hard currency and confirms the purchase. Valid purchases that arrive before game data is
/// ready are queued until onGameInitializationReady.
/// </summary>
public class IAPManager : Singleton<IAPManager>, IStoreListener
{
    /// <summary>
    /// Products registered with Unity IAP on initialization
    /// </summary>
    [SerializeField]
    private IAPConfig[] _iapInitializationConfig;
    
    private IStoreController _storeController;          // The Unity Purchasing system
    private IExtensionProvider _storeExtensionProvider; // The store-specific Purchasing subsystems



    private const string c_errorPopUpTitle = "General/Message_Warning";
    private const string c_errorPopUpSubtitle = "Store/IAP_Error_PopUp_Title";
    private const string c_errorPopUpAcceptButton = "General/Message_Confirm";
    private const string c_errorProductUnavailableKey = "Store/IAP_Error_Product_Unavailable";
    private const string c_errorPurchasingUnavailableKey = "Store/IAP_Error_Purchasing_Unavailable";
    private const string c_errorPurchasePendingKey = "Store/IAP_Error_Existing_Purchase_Pending";
    private const string c_errorPaymentDeclinedKey = "Store/IAP_Error_Payment_Declined";
    private const string c_errorSignatureInvalidKey = "Store/IAP_Error_Signature_Invalid";
    private const string c_errorUserCancelledKey = "Store/IAP_Error_User_Cancelled";
    private const string c_errorOtherRestartKey = "Store/IAP_Error_Other_Restart";
    private const string c_errorOtherKey = "Store/IAP_Error_Other";

    private const string c_payloadKey = "Payload";
    private const string c_purchaseTokenKey = "purchaseToken";
    private const string c_jsonKey = "json";

    private List<ValidatedPurchaseData> _queuedValidatedPurchases = new List<ValidatedPurchaseData>();

    public Action onProcessPurchaseSuccess;

    [Serializable]
    public class IAPConfig
    {
        public string Iapid;
        public ProductType ProductType;        
    }

    public class ValidatedPurchaseData
    {
        public Product purchasedProduct;
        public PurchaseEventArgs purchaseEventArg;
        public string validatedProductId;
        public string validatedTransactionId;
        public string validatedToken;

        public ValidatedPurchaseData(Product productData, PurchaseEventArgs purchaseData, string productId, string transactionId, string token)
        {
            purchasedProduct = productData;
            purchaseEventArg = purchaseData;
            validatedProductId = productId;
            validatedTransactionId = transactionId;
            validatedToken = token;
        }
    }

    public void Awake()
    {
        Init();
    }

    public void Init()
    {
        // Unity IAP keeps calling this listener for the life of the app, so the object must
        // survive scene loads.
        DontDestroyOnLoad(gameObject);
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Every entry is registered; a null config array throws here and
        // UnityPurchasing.Initialize is never reached.
        for (int i = 0, countj = _iapInitializationConfig.Length; i < countj; ++i)
        {            
            IAPConfig iap = _iapInitializationConfig[i];
            builder.AddProduct(iap.Iapid, iap.ProductType);
        }
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class for callbacks.
        UnityPurchasing.Initialize(this, builder);           
    }

 


    /// <summary>
    /// Init successful
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="extensions"></param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Store controller and extensions
        GameLog.IAPLog("[IAPManager] Initialization succesful.");
        _storeController = controller;
        _storeExtensionProvider = extensions;
    }

    /// <summary>
    /// Init failed (unavailable iap, no connection, cancel reason)
    /// </summary>
    /// <param name="error"></param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing has failed initialization.
        GameLog.IAPLog("[IAPManager] Initialization failed. InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Check whether initialization has been succesful
    /// </summary>
    /// <returns></returns>
    public bool IsInitialized()
    {
        // Both fields are set only in OnInitialized, so this stays false until then, and for good
        // if initialization failed.
        return _storeController != null && _storeExtensionProvider != null;
    }

    public void onGameInitializationReady()
    {
        bool processed = false;
        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        // Entries that givePurchasedItem rejects stay queued for the next call.
        for (int indexCache = _queuedValidatedPurchases.Count - 1; indexCache >= 0; indexCache--)
        {            
            processed = givePurchasedItem(_queuedValidatedPurchases[indexCache]);
            if (processed)
            {
                _queuedValidatedPurchases.RemoveAt(indexCache);
            }
        }
    }

    /// <summary>
    /// Get product information by ID. Used to get meta data
    /// </summary>
    public Product GetProductInformationByID(string productId)
    {
        // Dereferences _storeController without checking, so call this only once IsInitialized is
        // true. Returns null when no product id matches.
        for (int i = 0, countj = _storeController.products.all.Length; i < countj; ++i)
        {
            if (_storeController.products.all[i].definition.id == productId)
            {
                return _storeController.products.all[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Try to purchase a specific product id
    /// </summary>
    /// <param name="productId"></param>
    public void PurchaseProductByID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = _storeController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ...
            if (product != null && product.availableToPurchase)
            {
                GameLog.IAPLog(string.Format("[IAPManager] Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                if (InitializationManager.Instance != null)
                {
                    // The overlay is hidden again by givePurchasedItem, by the invalid-receipt
                    // path of ProcessPurchase, or by OnPurchaseFailed.
                    InitializationManager.Instance.ShowServerLoadingOverlay();
                }
                _storeController.InitiatePurchase(product);
            }
            // ... report the product look-up failure after attempting to buy a bogus product.
            else if (product != null && !product.availableToPurchase)
            {
                ShowErrorPopUp(c_errorProductUnavailableKey, false);
                GameLog.IAPLog("[IAPManager] BuyProductID: FAIL. Not purchasing product, since it is not available for purchase");
            }
            else
            {
                ShowErrorPopUp(c_errorOtherKey, false);
                GameLog.IAPLog("[IAPManager] BuyProductID: FAIL. Not purchasing product, since it was not found");
            }
        }
        // Otherwise ...
        else
        {
            // No pop-up here, so the player gets no feedback before initialization completes.
            GameLog.IAPLog("[IAPManager] BuyProductID FAIL. Not initialized.");
        }
    }

    //#### OBTAIN PURCHASE DATA

    /// <summary>
    /// Main function. Process a succesful purchase by give out the purchased item
    /// </summary>
    /// <param name="purchaseEventArg"></param>
    /// <returns></returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEventArg)
    {
        GameLog.IAPLog(string.Format("[IAPManager] Process purchase Event Args. Product: '{0}', TransactionId: {1}", purchaseEventArg.purchasedProduct.definition.storeSpecificId, purchaseEventArg.purchasedProduct.transactionID));
        Product product = purchaseEventArg.purchasedProduct;

        // These stay empty if validation throws before the loop, so the failure event may carry an
        // empty product id.
        string validatedProductId = string.Empty;
        string validatedTransactionId = string.Empty;
        string validatedToken = string.Empty;

        // If the validation is successful, the purchase should be unlocked
        bool validPurchase = true;
        // The receipt must be signed for this app's bundle identifier, or validation throws
        // IAPSecurityException.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

        // On Google Play, result has a single product ID.
        // On Apple stores, receipts contain multiple products.
        try
        {
            // With no product or receipt, result stays null; the foreach then throws, and the
            // general catch treats the purchase as invalid.
            IPurchaseReceipt[] result = null;
            if (product != null && product.receipt != null)
            {
                result = validator.Validate(product.receipt);
            }
            
            // For informational purposes, we list the receipt(s)
            GameLog.IAPLog("[IAPManager] Receipt is valid. Contents:");
            // When an Apple receipt lists several products, the values from the last one in the
            // loop are the ones kept.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                validatedProductId = productReceipt.productID;
                GameLog.IAPLog("[IAPManager] productID: " + productReceipt.productID);
                GameLog.IAPLog("[IAPManager] purchaseDate: " + productReceipt.purchaseDate.ToString());
                GameLog.IAPLog("[IAPManager] transactionID: " + productReceipt.transactionID);

                var google = productReceipt as GooglePlayReceipt;

                if (google != null)
                {
                    // This is Google's Order ID.
                    // Note that it is null when testing in the sandbox
                    // because Google's sandbox does not provide Order IDs.
                    validatedTransactionId = google.transactionID;
                    validatedToken = google.purchaseToken;
                    // Falls back to the purchase token so a transaction id is always recorded for
                    // Google, even in the sandbox.
                    if (validatedTransactionId == null)
                    {
                        validatedTransactionId = google.purchaseToken;
                    }                    
                    GameLog.IAPLog("[IAPManager] Google transactionID: " + google.transactionID);
                    GameLog.IAPLog("[IAPManager] Google purchaseState: " + google.purchaseState.ToString());
                    GameLog.IAPLog("[IAPManager] Google purchaseToken: " + google.purchaseToken);
                }

                var apple = productReceipt as AppleInAppPurchaseReceipt;
                if (apple != null)
                {                    
                    // Apple takes the transaction id from the product, not from the receipt, and
                    // validatedToken stays empty.
                    validatedTransactionId = product.transactionID;
                    GameLog.IAPLog("[IAPManager] Apple originalTransactionIdentifier: " + apple.originalTransactionIdentifier);
                    GameLog.IAPLog("[IAPManager] Apple subscriptionExpirationDate: " + apple.subscriptionExpirationDate.ToString());
                    GameLog.IAPLog("[IAPManager] Apple cancellationDate: " + apple.cancellationDate.ToString());
                    GameLog.IAPLog("[IAPManager] Apple quantity: " + apple.quantity.ToString());
                }
            }
        }
        catch (IAPSecurityException)
        {
            GameLog.IAPLog("[IAPManager] Invalid receipt, not unlocking content");
            validPurchase = false;
        }
        catch
        {
            GameLog.IAPLog("[IAPManager] Unknown exception when trying to validate, not unlocking content");
            validPurchase = false;
        }

        if (!validPurchase)
        {
            if (InitializationManager.Instance != null)
            {
                InitializationManager.Instance.HideServerLoadingOverlay();
            }
            Spil.Instance.TrackIAPFailedEvent("invalid_purchase", validatedProductId);
            // Complete tells Unity IAP to finish the transaction without granting anything, so an
            // invalid receipt is not delivered again.
            return PurchaseProcessingResult.Complete;
        }

        if (validPurchase)
        {
            // Keeps the original PurchaseEventArgs so the purchase can still be confirmed if it is
            // granted later from the queue.
            ValidatedPurchaseData validatedPurchase = new ValidatedPurchaseData(product, purchaseEventArg, validatedProductId, validatedTransactionId, validatedToken);
            if (canProcessPurchase())
            {
                
                givePurchasedItem(validatedPurchase);
            }
            else
            {
                GameLog.IAPLog(string.Format("[IAPManager] Processed purchased item when game is not ready to handle it. Purchase will be queued until game is initialized."));
                _queuedValidatedPurchases.Add(validatedPurchase);
            }
        }
        
        // Always Pending on the valid path; givePurchasedItem confirms the purchase only after the
        // currency is granted. A queued purchase stays pending until it is processed.
        return PurchaseProcessingResult.Pending;
    }

    private bool canProcessPurchase()
    {
        // givePurchasedItem reads DataManager maps and uses InitializationManager, so both must be
        // ready first.
        if (InitializationManager.Instance == null || !DataManager.Instance.IsDataReady)
        {
            return false;
        }
        return true;
    }

    private bool givePurchasedItem(ValidatedPurchaseData purchaseData)
    {
        string offerCode = string.Empty;
        // Two lookups: store product id to offer code, then offer code to offer entry. A miss at
        // either step grants nothing and returns false.
        if (DataManager.Instance.StoreOfferCurrencyByIapIdDataMap.TryGetValue(purchaseData.validatedProductId, out offerCode))
        {
            StoreOfferCurrencyIAPEntriesData offierData;
            if (DataManager.Instance.StoreOfferCurrencyIAPEntriesDataMap.TryGetValue(offerCode, out offierData))
            {
                SlotManager.Instance.giveCurrency(offierData.Amountreturn, CurrencyTypes.HardCurrency, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.IAP, Constants.SLOT_STORE, true, string.Empty, purchaseData.validatedTransactionId);
                ProfileManager.Instance.LocalProfileData.increaseIapPurchasedAmount(offierData.Iapid);
                GameLog.IAPLog("[IAPManager] Offer " + offierData.Offerid + " done");
                
                // One-shot callback: it is cleared after firing, so it runs for this purchase only
                // and must be set again for the next one.
                if (onProcessPurchaseSuccess != null)
                {
                    onProcessPurchaseSuccess();
                    onProcessPurchaseSuccess = null;
                }
                // Confirmation comes after the grant, so if the app stops before this line the
                // purchase stays pending instead of being lost.
                _storeController.ConfirmPendingPurchase(purchaseData.purchaseEventArg.purchasedProduct);
                GameLog.IAPLog(string.Format("[IAPManager] ProcessPurchase: PASS. Product: '{0}'", purchaseData.purchaseEventArg.purchasedProduct.definition.id));

                #region Analytics
                Singleton<AnalyticsManager>.Instance.StoreHearts(purchaseData.validatedTransactionId, purchaseData.validatedProductId, 
                    purchaseData.validatedToken, offierData.Priceinusd,
                    (float)purchaseData.purchasedProduct.metadata.localizedPrice, purchaseData.purchasedProduct.metadata.isoCurrencyCode,offierData.Amountreturn
                    );
                #endregion

                ProfileManager.Instance.SaveProfile(true);
                InitializationManager.Instance.HideServerLoadingOverlay();
                return true;
            }
        }
        else
        {
            // Not confirmed, so the purchase stays pending in Unity IAP, and a queued entry
            // remains queued.
            GameLog.IAPLog(string.Format("[IAPManager] ProcessPurchase: FAIL. Unrecognized product: '{0}'", purchaseData.validatedProductId));
            if (InitializationManager.Instance != null)
            {
                InitializationManager.Instance.HideServerLoadingOverlay();
            }
        }

        return false;
    }

    //##### CALLED IF PURCHASE FAILS

    /// <summary>
    /// Called when a purchase attempt did not succeed.
    /// </summary>
    /// <param name="i"></param>
    /// <param name="p"></param>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // A product purchase attempt did not succeed. Check PurchaseFailureReason for more detail. 
        GameLog.IAPLog(string.Format("[IAPManager] Purchase failed. Product: '{0}', PurchaseFailureReason: {1}", i.definition.storeSpecificId, p));
        // Failures arrive asynchronously after InitiatePurchase, so the overlay shown there is
        // hidden here first.
        InitializationManager.Instance.HideServerLoadingOverlay();
        if (p == PurchaseFailureReason.PurchasingUnavailable)
        {
            ShowErrorPopUp(c_errorPurchasingUnavailableKey, false); 
        }
        else if (p == PurchaseFailureReason.ExistingPurchasePending)
        {
            // If an existing transaction is still pending for the same item, Unity IAP will not initiate the purchase.
            ShowErrorPopUp(c_errorPurchasePendingKey, false); 
        }
        else if (p == PurchaseFailureReason.PaymentDeclined)
        {
            // A purchase was blocked by the platform payment provider, for example due to insufficient funds.
            ShowErrorPopUp(c_errorPaymentDeclinedKey, false); 
        }
        else if (p==PurchaseFailureReason.ProductUnavailable)
        {
            ShowErrorPopUp(c_errorProductUnavailableKey, false);
        }
        else if (p==PurchaseFailureReason.SignatureInvalid)
        {
            // A purchase receipt signature is invalid. 
            ShowErrorPopUp(c_errorSignatureInvalidKey, false);
        }
        else if (p==PurchaseFailureReason.UserCancelled)
        {
            // A user cancelled a purchase in progress. No error message is shown so as not to interupt a user who is intentionally backing out of the purchase.
        }
        else 
        {
            // A receipt means the player was charged. Quitting on close leaves the purchase for
            // Unity IAP to deliver again through ProcessPurchase on the next launch.
            if (i.receipt != null) 
            {
                // Some other equally unlikely billing issue. 
                // If purchase receipt is valid, the player made the purchase but there was a problem. Forcing the application to be restarted clears the problem
                GameLog.IAPLog(string.Format("[IAPManager] Purchase failed. Product: '{0}'. Receipt is valid, so player must have been charged." +
                "Forcing the application to be restarted to restore purchase", i.definition.storeSpecificId));
                ShowErrorPopUp(c_errorOtherRestartKey, true);
            }
            else 
            {
                // Some other equally unlikely billing issue. 
                GameLog.IAPLog(string.Format("[IAPManager] Purchase failed. Product: '{0}'. Receipt is invalid, so show a generic error message", i.definition.storeSpecificId));
                ShowErrorPopUp(c_errorOtherKey, false); 
            }           
        }
        
        //Throw the analytics invalid event
        GameLog.IAPLog("[IAPManager] OnPurchaseFailed trying to track IAP Failed event. Product sku: " + i.definition.storeSpecificId);
        // Tracked for every reason, including a user cancellation that shows no pop-up.
        Spil.Instance.TrackIAPFailedEvent(p.ToString(), i.definition.storeSpecificId);
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            GameLog.IAPLog("[IAPManager] RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Even after initialization nothing is restored; the method only logs.
        GameLog.IAPLog("[IAPManager] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform); 
    }
    
    /// <summary>
    /// With restartApplicationOnClose, both accept and force close quit the app. Otherwise only
    /// accept is set, and it closes the pop-up.
    /// </summary>
    private void ShowErrorPopUp(string errorDescriptionKey, bool restartApplicationOnClose)
    {
        SmallPopUpModel popUpModel = new SmallPopUpModel();
        popUpModel.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;
        popUpModel.titleTextKey = c_errorPopUpTitle;
        popUpModel.secondaryTitleKey = c_errorPopUpSubtitle;
        popUpModel.descriptionTextKey = errorDescriptionKey;
        if (restartApplicationOnClose)
        {
            popUpModel.onAcceptAction = Application.Quit;
            popUpModel.onForceCloseAction = Application.Quit;
        }
        else
        {
            popUpModel.onAcceptAction = Singleton<PopUpManager>.Instance.CloseCurrentPopUp;
        }
        popUpModel.buttonAcceptTextKey = c_errorPopUpAcceptButton;
        Singleton<PopUpManager>.Instance.ShowPopUp(popUpModel);
    }
}
