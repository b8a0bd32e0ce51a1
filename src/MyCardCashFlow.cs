/*
 * Opens an Android payment web view through a static Java method, with a trade number built from
 * game type, realm, server and account-type codes plus a timestamp. Start loads the Java class
 * only on Android, Init stores the trade parameters and sets isInit, and PurchaseMyCard does
 * nothing until both have happened.
 */
using System;
using UnityEngine;

public class MyCardCashFlow : MonoBehaviour, IMyCardCashFlow
{
    /// <summary>
    /// Android 調用原生UI
    /// </summary>
    private AndroidJavaClass MyCardSDKClass;
    /// <summary>
    /// 是否已初始化及取得必要參數
    /// </summary>
    private bool isInit;

    /// <summary>
    /// MyCard專有的 釋放實體
    /// </summary>
    private GameObject MyCardInstance;
        

    #region MyCard 交易參數組
    /// <summary>
    /// 遊戲代號
    /// </summary>
    private string Game_ID = string.Empty;
    /// <summary>
    /// 分區代號
    /// </summary>
    private string Realm_ID = string.Empty;
    /// <summary>
    /// 分區名稱
    /// </summary>
    private string Realm_Name = string.Empty;
    /// <summary>
    /// 玩家交易代號
    /// </summary>
    private string Character_ID = string.Empty;
    /// <summary>
    /// 玩家名稱
    /// </summary>
    private string Character_Name = string.Empty;
    /// <summary>
    /// 廠商代號 ( MyCard 提供 )
    /// </summary>
    private string CompanySecurityKey = string.Empty;
    /// <summary>
    /// Passed to Java as lowercase strings, "true" or "false"; showDebugger is never changed here,
    /// while Init sets the test flag.
    /// </summary>
    private string send_showDebugger = true.ToString().ToLower();
    private string send_isTestServer = false.ToString().ToLower();
    /// <summary>
    /// 交易單號
    /// 
    /// 44位數遊戲廠商交易單號，規則如下:
    /// 遊戲代號3位+分區代號3位+遊戲伺服器代號3位+交易類別2位+日期時間17位+交易流水號17位
    /// 交易類別: A0=MyCard交易 A1=MyCash交易 A2=MyGame交易 A3=PrePaidCard交易 A4=MyWeb交易
    /// 
    /// 伺服器名稱遊戲代號
    /// </summary>
    private string CP_TXid = string.Empty;
    #endregion

    private void Start()
    {
        // MyCard SDK 只有Android
        if (Application.platform != RuntimePlatform.Android) return;

        // 取得Unity端 Java tw.com.mycard.mycardsdk_unity.MainActivity code，讓android可以調用
        this.MyCardSDKClass = new AndroidJavaClass("tw.com.mycard.mycardsdk_unity.MainActivity");
            
        if (this.MyCardSDKClass == null)
        {
            Debug.Log("MyCardSDKClass is null");
        }            
    }

    public void Init(string securitykey, int game_id, int gametype, int db_id, string db_name, int gs_id, int accountType, string account, string character_name, bool test_server)
    {
        this.CompanySecurityKey = securitykey;
        this.Game_ID = game_id.ToString();
        this.Realm_ID = db_id.ToString();
        this.Realm_Name = db_name.ToString();
        // The account, not a character code, is sent as the player ID.
        this.Character_ID = account;
        this.Character_Name = character_name;
        this.send_isTestServer = test_server.ToString().ToLower();

        // An 11-character prefix with widths 3+3+3+2; gametype 5, db_id 12, gs_id 3 and
        // accountType 1 give "005" + "012" + "003" + "01" = "00501200301". Values wider than their
        // width keep all their digits and lengthen the prefix.
        this.CP_TXid = string.Format("{0:000}", gametype)
            + string.Format("{0:000}", db_id)
            + string.Format("{0:000}", gs_id)
            + string.Format("{0:00}", accountType);
        this.isInit = true;
    }

    public void PurchaseMyCard(string NTD, string Product_Desc, string ServerName)
    {
        // Returns without action off Android, where Start never loaded the class, and before Init.
        if (this.MyCardSDKClass == null) return;

        if (!this.isInit) { return; }            

        // 交易時間年月日時分秒與亳秒
        string time17 = DateTime.Now.ToString("yyyyMMddHHmmssfff");

        // 伺服器名稱
        this.Realm_Name = ServerName;

        // 交易單號
        string cp_TXid = this.CP_TXid + time17;

        Debug.Log("[MyCard] cp_TXid : " + cp_TXid);
        Debug.Log("[MyCard] Product_Desc : " + Product_Desc);
        Debug.Log("[MyCard] NTD : " + NTD);
        Debug.Log("[MyCard] Game_ID : " + this.Game_ID);
        Debug.Log("[MyCard] Realm_ID : " + this.Realm_ID);
        Debug.Log("[MyCard] Realm_Name : " + this.Realm_Name);
        Debug.Log("[MyCard] Character_ID : " + this.Character_ID);
        Debug.Log("[MyCard] Character_Name : " + this.Character_Name);
        // The security key is only shown masked as "****", or as empty when unset.
        Debug.Log("[MyCard] CompanySecurityKey : " + (string.IsNullOrEmpty(this.CompanySecurityKey) ? string.Empty : "****"));
        Debug.Log("[MyCard] send_showDebugger : " + this.send_showDebugger);
        Debug.Log("[MyCard] send_isTestServer : " + this.send_isTestServer);

        // The twelve string arguments are positional and must match the Java StartWebView
        // parameters in order. cp_TXid is the Init prefix plus a 17-digit local time to the
        // millisecond, so 11 + 17 = 28 characters. Realm_Name has just been replaced by
        // ServerName, which stays for later calls.
        this.MyCardSDKClass.CallStatic("StartWebView", 
            cp_TXid, //必填：廠商交易單號
            Product_Desc, //必填：商品名稱
            NTD, //必填：整數金額
            Game_ID, //必填：遊戲代號
            Realm_ID, //必填：分區代號
            Realm_Name, //選填：伺服器名稱
            Character_ID, //選填：玩家角色內碼
            Character_Name, //選填：玩家角色名稱
            "1",//選填： 請指定預設項目付款方式，可指定為"1"AND "0" 
            CompanySecurityKey, //選填：由MyCard提供 
                send_showDebugger, //選填：是否顯示Debugger畫面
                send_isTestServer); //選填：是否為測試環境
    }
}
