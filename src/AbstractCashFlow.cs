using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 金流基底: keeps the values Init is given and has the game's cash-flow web service check an order.
/// </summary>
public abstract class AbstractCashFlow : MonoBehaviour {

    /// <summary>
    /// 金流 Web Service 網址
    /// </summary>
    public string WebServiceURL = string.Empty;

    public List<string> ProductIDs = new List<string>();

    /// <summary>
    /// 物品ID 對 價格
    /// </summary>
    public Dictionary<string, string> ProductPrice = new Dictionary<string, string>();

    protected string Account = string.Empty;
    protected int DB_ID;
    protected int GS_ID;
    protected string GameType = string.Empty;
    protected bool Test;

    public abstract void LinkEvent(Action<string> webServiceResult, Action<string, object> mobileCashFlowResult);

    public abstract void BuyProduct(string productID);

    public virtual void Init(List<string> productIDs, string account, int db_id, int gs_id, string gametype, bool test, params object[] paramS)
    {
        this.ProductIDs = productIDs;
        this.Account = account;
        this.DB_ID = db_id;
        this.GS_ID = gs_id;
        this.GameType = gametype;
        this.Test = test;
    }

    /// <summary>
    /// Google 訂單: Init's values with the purchase json and its signature.
    /// </summary>
    protected WWWForm CreateGoogleOrder(string purchaseData, string signature)
    {
        WWWForm order = new WWWForm();
        order.AddField("account", Account);
        order.AddField("db_id", DB_ID.ToString());
        order.AddField("gs_id", GS_ID.ToString());
        order.AddField("gametype", GameType);
        order.AddField("test", Test.ToString().ToLower());
        order.AddField("purchaseData", purchaseData);
        order.AddField("signature", signature);
        return order;
    }

    /// <summary>
    /// Posts the order; the service answers one code ("1" is success). onResult gets null when
    /// the request fails.
    /// </summary>
    protected IEnumerator CashFlowWebService(WWWForm order, Action onBuySuccess, Action<string> onResult)
    {
        WWW www = new WWW(WebServiceURL, order);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[CashFlowWebService] error: " + www.error);
            onResult(null);
            yield break;
        }

        if (www.text == "1")
        {
            onBuySuccess();
        }
        onResult(www.text);
    }
}
