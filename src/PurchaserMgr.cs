/*
 * Sells consumable in-app purchases through Unity IAP and confirms each receipt with the game
 * server before granting diamonds. Start registers every ShopRechargeMeta entry and initializes
 * the store. BuyProductID starts a purchase, and the store's ProcessPurchase callback hands the
 * receipt to VerifyOrder, which posts an order_check request. VerifySucceed reads the reply and
 * either grants rewards and clears state, or retries up to twice at five-second intervals. Orders
 * that still fail are saved to PlayerPrefs under a per-user key and resent by AgainVerify at the
 * next purchase attempt. Only one order is tracked at a time, in the m_ fields.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using XLua;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing.Security;

/// <summary>
/// A pending order is stored as JSON in PlayerPrefs when server verification keeps failing;
/// AgainVerify reads back Receipt, Price and GoodsId to resend it.
/// </summary>
[Serializable]
public class PurchaserOrder
{
    public long UserId;
    public string Receipt;
    public float Price;
    public int GoodsId;
}

[Hotfix]
public class PurchaserMgr : MonoBehaviour, IStoreListener
{
    //单例
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static PurchaserMgr instance;
    /// <summary>
    /// Set by the first instance's Awake and cleared only by that same instance's OnDestroy, so
    /// later copies never replace it.
    /// </summary>
    public static  PurchaserMgr  Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    private IStoreController   m_StoreController;       // The Unity Purchasing system.
    private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.


    //验证订单
    private string m_Receipt;
    /// <summary>
    /// The price and goods id of the order in flight are kept so that a retry from VerifySucceed
    /// can resend the same order.
    /// </summary>
    private float m_Price;
    private int m_GoodsId;

    //重发次数
    private int ReTimes = 0;

    //成功回调
    Action SucceedCallback;


    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }


    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }


    /// <summary>
    /// Initialization is asynchronous, so purchases attempted before OnInitialized arrives are
    /// logged as not initialized and dropped.
    /// </summary>
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }


    private void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        foreach (var shopRecharge in ShopRechargeMeta.GetAll())
        {
            // Each recharge entry becomes a consumable keyed by UnityId, mapped to its Google Play
            // and App Store ids; ProcessPurchase later matches purchases by this UnityId.
            builder.AddProduct(shopRecharge.UnityId,
                               ProductType.Consumable,
                               new IDs()
                               {
                                   { shopRecharge.GoogleplayId, GooglePlay.Name },
                                   { shopRecharge.AppStoreId, AppleAppStore.Name },
                               });
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// Returns the store's localized price string, or the literal "InitError" while the store is
    /// not initialized.
    /// </summary>
    public string GetLocalizedPrice(string productId)
    {
        var price = "InitError";
        if (IsInitialized())
        {
            price = m_StoreController.products.WithID(productId).metadata.localizedPriceString;
        }

        return price;
    }

    public void BuyProductID(string productId, Action Callback = null)
    {
        // m_Receipt is non-null from VerifyOrder until SaveVerify or DeleteVerify clears it, so a
        // new purchase is ignored while an order is being verified or retried.
        if (m_Receipt != null)
        {
            return;
        }

        // When a saved unverified order exists, it is resent first and this purchase is not
        // started; Callback is not stored in that case, so a success fires whatever
        // SucceedCallback was set earlier.
        if (AgainVerify())
        {
            return;
        }

        SucceedCallback = null;
        // Only the latest purchase's callback is kept; VerifySucceed invokes it on server states 1
        // and 5.
        SucceedCallback = Callback;


        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing
            // system's products collection.
            var product = m_StoreController.products.WithID(productId);


            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The outcome arrives asynchronously in ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Resends the current user's saved order and returns true, or returns false when none is
    /// stored; the key is "Order" plus the user id, so user 42 reads "Order42".
    /// </summary>
    public bool AgainVerify()
    {
        if (PlayerPrefs.HasKey(string.Format("Order{0}", PlayerData.Instance.UserId)))
        {
            var po       = JsonUtility.FromJson<PurchaserOrder>(PlayerPrefs.GetString(string.Format("Order{0}", PlayerData.Instance.UserId)));
            var Receipt  = po.Receipt;
            var Price    = po.Price;
            var GoodsId  = po.GoodsId;

            // SaveVerify reset ReTimes to 0, so this resend gets its own two retries, and
            // VerifyOrder sets m_Receipt again, blocking further purchases until it resolves.
            VerifyOrder(Receipt, Price, GoodsId);

            return true;
        }

        return false;
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {

        // Only iPhone and macOS players call RestoreTransactions; restored items come back through
        // ProcessPurchase and are verified like new purchases.
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");
            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        foreach (var shopRecharge in ShopRechargeMeta.GetAll())
        {
            // The ordinal comparison requires an exact id match; a purchase whose id matches no
            // UnityId is never sent to the server.
            if (String.Equals(args.purchasedProduct.definition.id, shopRecharge.UnityId, StringComparison.Ordinal))
            {
                Debug.Log("args : " + args.purchasedProduct.definition.id);
                // This overwrites the in-flight order fields with the new receipt and the matched
                // entry's Price and GoodsId.
                VerifyOrder(args.purchasedProduct.receipt, shopRecharge.Price, shopRecharge.GoodsId);
                break;
            }
        }

        // Return a flag indicating wither this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                  product.definition.storeSpecificId, failureReason));
    }


    /// <summary>
    /// Keeps the order in the m_ fields for retries and saving, then posts it as JSON to
    /// order_check under the user id; the reply goes to VerifySucceed.
    /// </summary>
    private void VerifyOrder(string Receipt, float Price, int GoodsId)
    {
        m_Receipt = Receipt;
        m_Price   = Price;
        m_GoodsId = GoodsId;

        OrderInfoReceive receive = new OrderInfoReceive
        {
            payInfo  = Receipt,
            realCost = Price,
            shopId   = GoodsId
        };

        var receiveStr = JsonUtility.ToJson(receive);

        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "order_check", receiveStr, VerifySucceed);
    }

    /// <summary>
    /// A null or unsuccessful response and server states 3 or 4 retry; state 1 adds diamonds, state
    /// 5 raises them to a total, and both clear the order and run SucceedCallback; state 2 clears
    /// the order with no reward.
    /// </summary>
    private void VerifySucceed(BackBean ReceiveData)
    {
        if (ReceiveData == null || !ReceiveData.successful)
        {
            // The first failure moves ReTimes from 0 to 1 and the second from 1 to 2, so a third
            // failure reaches SaveVerify after three requests in total.
            if (ReTimes < 2)
            {
                ReTimes++;
                // The retry resends from the m_ fields, which keep the order until SaveVerify or
                // DeleteVerify runs.
                StartCoroutine(Wait(5f, () =>
                {
                    VerifyOrder(m_Receipt, m_Price, m_GoodsId);
                }));
            }
            else
            {
                SaveVerify();
            }
        }
        else
        {
            // backStr carries the server's JSON result, read into OrderInfoBack for its state and
            // newCount.
            var backInfo = JsonUtility.FromJson<OrderInfoBack>(ReceiveData.backStr);
            if (backInfo.state == 1)
            {
                // newCount is a delta here: with 100 diamonds and newCount 60 the player ends at
                // 160; a zero or negative count grants nothing but still clears the order.
                if (backInfo.newCount > 0)
                {
                    PlayerData.Instance.Diamond += backInfo.newCount;
                    PlayerData.Instance.AddGoodsIdList(m_GoodsId);

                    //AppsFlyer
                    AppsFlyerInit.Instance.PurchaseData(m_GoodsId);
                }

                DeleteVerify();

                SucceedCallback?.Invoke();
            }
            else if (backInfo.state == 2)
            {
                // This removes any saved copy and releases the busy flag, without a reward or
                // callback.
                DeleteVerify();
            }
            else if (backInfo.state == 3 || backInfo.state == 4)
            {
                // Uses the same retry path as a failed response, sharing the ReTimes count.
                if (ReTimes < 2)
                {
                    ReTimes++;
                    StartCoroutine(Wait(5f, () =>
                    {
                        VerifyOrder(m_Receipt, m_Price, m_GoodsId);
                    }));
                }
                else
                {
                    SaveVerify();
                }
            }
            else if (backInfo.state == 5)
            {
                // newCount is a total here: with 100 diamonds, newCount 160 sets 160, while
                // newCount 90 keeps 100 and skips the goods record.
                if (backInfo.newCount > PlayerData.Instance.Diamond)
                {
                    PlayerData.Instance.Diamond = backInfo.newCount;
                    PlayerData.Instance.AddGoodsIdList(m_GoodsId);

                    //AppsFlyer
                    AppsFlyerInit.Instance.PurchaseData(m_GoodsId);
                }

                DeleteVerify();

                SucceedCallback?.Invoke();
            }
        }
    }

    /// <summary>
    /// Persists the in-flight order under the per-user key for AgainVerify, then resets ReTimes and
    /// m_Receipt so that new purchases are no longer blocked.
    /// </summary>
    private void SaveVerify()
    {
        var po = new PurchaserOrder
        {
            UserId   = PlayerData.Instance.UserId,
            Receipt  = m_Receipt,
            Price    = m_Price,
            GoodsId  = m_GoodsId
        };

        var s = JsonUtility.ToJson(po);
        PlayerPrefs.SetString(string.Format("Order{0}", PlayerData.Instance.UserId), s);
        // Writes to disk at once, so the pending order survives the app closing.
        PlayerPrefs.Save();

        ReTimes    = 0;
        m_Receipt = null;
    }

    /// <summary>
    /// Removes the saved order if present and resets the retry count and busy flag; it is called
    /// once the server has settled the order.
    /// </summary>
    private void DeleteVerify()
    {
        if (PlayerPrefs.HasKey(string.Format("Order{0}", PlayerData.Instance.UserId)))
        {
            PlayerPrefs.DeleteKey(string.Format("Order{0}", PlayerData.Instance.UserId));
        }
        PlayerPrefs.Save();

        ReTimes    = 0;
        m_Receipt = null;
    }


    /// <summary>
    /// Shows the loading indicator when LoadingCtrl exists, waits WaitSecond seconds of scaled
    /// time, then runs Callback if it is not null.
    /// </summary>
    IEnumerator Wait(float WaitSecond, Action Callback)
    {
        if (LoadingCtrl.Instance != null)
        {
            LoadingCtrl.Instance.StartLoading();
        }

        yield return new WaitForSeconds(WaitSecond);

        if (Callback != null)
            Callback();
    }

}
