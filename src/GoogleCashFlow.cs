using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// GoogleIAB https://github.com/prime31/P31UnityAndroidPlugins/tree/master/googleIAB
/// </summary>
public class GoogleCashFlow : AbstractCashFlow {

    /// <summary>
    /// 是否初始化成功
    /// </summary>
    protected bool IsInit = false;

    private event Action<string> WebServiceResult;
    private event Action<string, object> MobileCashFlowResult;

    private GameObject uiVip;
    private GameObject UIVip
    {
        get
        {
            if (uiVip == null)
            {
                uiVip = GameObject.Find("UIVIP");
            }
            return uiVip;
        }
    }

    /// <summary>
    /// 遊戲公司 PublicKey
    /// </summary>
    public string Publickey = string.Empty;

    /// <summary>
    /// 伺服器購買資訊
    /// </summary>
    protected GooglePurchase Purchase;

    #region implements
    public override void LinkEvent(Action<string> webServiceResult, Action<string, object> mobileCashFlowResult)
    {
        this.WebServiceResult += webServiceResult;
        this.MobileCashFlowResult += mobileCashFlowResult;
    }

    public override void Init(List<string> productIDs, string account, int db_id, int gs_id, string gametype, bool test, params object[] paramS)
    {
        IsInit = false;

        base.Init(productIDs, account, db_id, gs_id, gametype, test, paramS);

        if (paramS.Length > 0)
        {
            this.Publickey = paramS[0] as string;
        }
        else
        {
            throw new Exception("[googleIAB] Publickey is empty");
        }

        Debug.Log("PublicKey = " + Publickey);

        Debug.Log("============================================================");

        GoogleIAB.init(Publickey);

        Debug.Log("[googleIAB] Initialize GoogleIAB");
    }

    /// <summary>
    /// 購買物品
    /// </summary>
    /// <param name="productID">物品ID</param>
    public override void BuyProduct(string productID)
    {
        if (!IsInit)
        {
            Debug.Log("[googleIAB] isInit = false");
            return;
        }

        if (!GoogleIAB.areSubscriptionsSupported())
        {
            Debug.Log("[googleIAB] areSubscriptionsSupported = false");
        }

        Debug.Log("[googleIAB] BuyProduct:" + productID);

        GoogleIAB.purchaseProduct(productID);
    }
    #endregion

    #region delegate events
    void Start()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    protected virtual void billingSupportedEvent()
    {
        IsInit = true;

        Debug.Log("[googleIAB] billingSupportedEvent, " + ProductIDs.Count);
        if (ProductIDs.Count>0)
        {
            Debug.Log("ProductIDs.Item[0] = " + ProductIDs[0]);
            GoogleIAB.queryInventory(ProductIDs.ToArray());
        }

        if (MobileCashFlowResult != null)
        {
            MobileCashFlowResult("billingSupportedEvent", null);
        }
    }

    protected virtual void billingNotSupportedEvent(string error)
    {
        IsInit = false;

        Debug.Log("[googleIAB] billingNotSupportedEvent: " + error);

        if(MobileCashFlowResult!=null)
        {
            MobileCashFlowResult("billingNotSupportedEvent", error);
        }
    }

    protected virtual void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log("[googleIAB] queryInventorySucceededEvent");
        Debug.Log("[googleIAB] purchases:" + Prime31.JsonExtensions.toJson(purchases));
        Debug.Log("[googleIAB] skus" + Prime31.JsonExtensions.toJson(skus));


        ProductPrice.Clear();

        if (skus.Count>0)
        {
            foreach (var item in skus)
            {
                ProductPrice.Add(item.productId, item.price);
            }
        }

        if (purchases.Count>0)
        {
            foreach (var item in purchases)
            {
                VerificationPurchase(item);
                Debug.Log("[googleIAB] ReVerificationPurchase:" + item.productId);
                return;
            }
        }

        if (MobileCashFlowResult != null)
        {
            MobileCashFlowResult("queryInventorySucceededEvent", skus);
        }
    }

    protected virtual void queryInventoryFailedEvent(string error)
    {
        Debug.Log("[googleIAB] queryInventoryFailedEvent: " + error);

        if (MobileCashFlowResult != null)
        {
            MobileCashFlowResult("queryInventoryFailedEvent", error);
        }
    }

    protected virtual void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("[googleIAB] purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
        
        if (MobileCashFlowResult != null)
        {
            MobileCashFlowResult("purchaseCompleteAwaitingVerificationEvent", purchaseData);
        }
    }

    protected virtual void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("[googleIAB] purchaseSucceededEvent: " + purchase);

        // CP收到此事件，在此CP要立即驗證purchase是否為有效的Google訂單
        VerificationPurchase(purchase);
        
        if (MobileCashFlowResult != null)
        {
            if (UIVip != null)
            {
                UIVip.SendMessage("BeginSavePoint", purchase);
            }
            MobileCashFlowResult("purchaseSucceededEvent", purchase);
        }
    }

    protected virtual void purchaseFailedEvent(string error, int response)
    {
        Debug.Log("[googleIAB] purchaseFailedEvent: " + error);
        Debug.Log("[googleIAB] purchaseFailedEvent response: " + response);

        if (UIVip != null)
        {
            UIVip.SendMessage("CloseWait");
        }

        GoogleIAB.queryInventory(ProductIDs.ToArray());

        if (MobileCashFlowResult != null)
        {
            MobileCashFlowResult("purchaseFailedEvent", error);
        }
    }

    protected virtual void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("[googleIAB] consumePurchaseSucceededEvent: " + purchase);

        GoogleIAB.queryInventory(ProductIDs.ToArray());

        if (MobileCashFlowResult != null)
        {
            MobileCashFlowResult("consumePurchaseSucceededEvent", purchase);
        }
    }

    protected virtual void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("[googleIAB] consumePurchaseFailedEvent: " + error);

        GoogleIAB.queryInventory(ProductIDs.ToArray());

        if (UIVip != null)
        {
            UIVip.SendMessage("CloseWait");
        }

        if (MobileCashFlowResult != null)
        {
            MobileCashFlowResult("consumePurchaseFailedEvent", error);
        }
    }
    #endregion

    protected virtual void VerificationPurchase(GooglePurchase purchase)
    {
        this.Purchase = purchase;
        Debug.Log("[googleIAB] productId:" + Purchase.productId);
        Debug.Log("[googleIAB] OriginalJson:" + Purchase.originalJson);
        Debug.Log("[googleIAB] Signature:" + Purchase.signature);

        // Purchase is set again when the answer comes, as another purchase may be checked meanwhile.
        StartCoroutine(CashFlowWebService(CreateGoogleOrder(Purchase.originalJson, Purchase.signature), () => { Purchase = purchase; callbackBuySuccess(); }, text => { Purchase = purchase; callbackWebServiceResult(text); }));
    }

    /// <summary>
    /// 驗證成功
    /// </summary>
    protected virtual void callbackBuySuccess()
    {
        Debug.Log("[googleIAB] callbackBuySuccess");
        if (UIVip != null)
        {
            UIVip.SendMessage("TalkingDataSaveSucess");
        }
        // 把物品丟去消耗(讓Google知道此次訂單已由CP處理)
        GoogleIAB.consumeProduct(Purchase.productId);
    }

    protected virtual void callbackWebServiceResult(string text)
    {
        if (text == null)
        {
            return;
        }

        Debug.Log("[googleIAB] callbackWebServiceResult:" + text);

        if (uiVip == null)
        {
            uiVip = GameObject.Find("UIVIP");
        }

        if (uiVip != null)
        {
            uiVip.SendMessage("PrepaidErrorCallBack", text);
        }
        
        switch (text)
        {
            case "0":// 失敗(一般性失敗)
#if LOG
                    Debug.Log("製出儲值仔馬失敗");
#endif
                break;
            case "1":// 成功
#if LOG
                    Debug.Log("製出儲值仔馬成功");
#endif
                break;
            case "2":// 實體店
                GoogleIAB.consumeProduct(Purchase.productId);
#if LOG
                    Debug.Log("實體店輸入");
#endif
                break;
            case "3":// 交易失敗
#if LOG
                    Debug.Log("交易失敗");
#endif
                break;
            case "4":// 餘額不足
#if LOG
                Debug.Log("餘額不足");
#endif
                break;
            case "8":// 重複監定訂單號
#if LOG
                    Debug.Log("重複監定訂單號");
#endif
                break;
            case "9":// 不合法
#if LOG
                    Debug.Log("不合法");
#endif
                break;
            default:// 逾時
#if LOG
                    Debug.Log("逾時未處理");
                    Debug.Log(text);
#endif
                break;
        }

        if (WebServiceResult != null)
        {
            WebServiceResult(text);
        }
    }
}
