using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>Receives what GoogleCashFlow sends to UIVIP.</summary>
public class UIVipProbe : MonoBehaviour
{
    public readonly List<string> Got = new List<string>();
    void CloseWait() => Got.Add("CloseWait");
    void TalkingDataSaveSucess() => Got.Add("TalkingDataSaveSucess");
    void PrepaidErrorCallBack(string text) => Got.Add("PrepaidErrorCallBack " + text);
    void BeginSavePoint(GooglePurchase purchase) => Got.Add("BeginSavePoint " + purchase.productId);
}

public class GoogleCashFlowTests
{
    readonly List<string> results = new List<string>(), webService = new List<string>();
    readonly Dictionary<string, object> data = new Dictionary<string, object>();
    readonly UIVipProbe uiVip;
    readonly GoogleCashFlow google;

    public GoogleCashFlowTests()
    {
        Scene.Load();
        // Sets each public field of GoogleIABManager to null, so nothing attached by an earlier
        // test's GoogleCashFlow is still there. SetValue with a null target works here only
        // because these fields are static.
        foreach (var handler in typeof(GoogleIABManager).GetFields()) handler.SetValue(null, null);
        GoogleIAB.Purchases.Clear();
        GoogleIAB.PaidByTest = false;
        GoogleIAB.Listing.Clear();
        GoogleIAB.Listing["gem_100"] = "NT$30";
        GoogleIAB.Listing["gem_500"] = "NT$150";
        uiVip = new GameObject("UIVIP").AddComponent<UIVipProbe>();
        google = new GameObject("CashFlow").AddComponent<GoogleCashFlow>();
        // Port 0 lets the system pick a free port. The listener stops at once, so the URL points
        // at a port nobody serves until a test opens CashFlowServer on it, and calls made without
        // one fail to connect.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        google.WebServiceURL = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        // Runs Start on the probe and the GoogleCashFlow before LinkEvent is called.
        Scene.RunFrame();
        google.LinkEvent(webService.Add, (name, value) => { results.Add(name); data[name] = value; });
    }

    /// <summary>
    /// With no arguments, key is an empty array, which Init rejects; Init("") passes a one-element
    /// array holding an empty string.
    /// </summary>
    void Init(params object[] key)
    {
        google.Init(new List<string> { "gem_100", "gem_500", "gem_999" }, "acc", 12, 3, "5", true, key);
    }

    [Fact]
    public void Init_SetsUpBillingAndReadsThePrices()
    {
        Init("public-key");
        Assert.Equal(new[] { "queryInventorySucceededEvent", "billingSupportedEvent" }, results);
        Assert.Equal(new Dictionary<string, string> { ["gem_100"] = "NT$30", ["gem_500"] = "NT$150" }, google.ProductPrice);
        Assert.Equal(new[] { "gem_100", "gem_500" }, ((List<GoogleSkuInfo>)data["queryInventorySucceededEvent"]).Select(s => s.productId));
    }

    [Fact]
    public void Init_WithoutAKeyThrows_AndAnEmptyKeyLeavesBillingOff()
    {
        Assert.Equal("[googleIAB] Publickey is empty", Assert.Throws<Exception>(() => Init()).Message);
        // An empty key gets past the check, but billing stays unsupported, so the purchase that
        // follows sends nothing to UIVIP.
        Init("");
        google.BuyProduct("gem_100");
        Assert.Equal(new[] { "billingNotSupportedEvent" }, results);
        Assert.Empty(uiVip.Got);
    }

    [Fact]
    public void Buy_UnpaidIsRefused()
    {
        Init("public-key");
        results.Clear();
        google.BuyProduct("gem_100");
        Assert.Equal(new[] { "queryInventorySucceededEvent", "purchaseFailedEvent" }, results);
        Assert.Equal(new[] { "CloseWait" }, uiVip.Got);
        Assert.Empty(GoogleIAB.Purchases);
    }

    [Fact]
    public void Buy_PaidIsCheckedByTheWebServiceAndConsumed()
    {
        using CashFlowServer server = new CashFlowServer(google.WebServiceURL);
        Init("public-key");
        GoogleIAB.PaidByTest = true;
        google.BuyProduct("gem_100");
        Assert.Contains("consumePurchaseSucceededEvent", results);
        Assert.Equal(new[] { "TalkingDataSaveSucess", "PrepaidErrorCallBack 1", "BeginSavePoint gem_100" }, uiVip.Got);
        Assert.Equal(new[] { "1" }, webService);
        Assert.Empty(GoogleIAB.Purchases);
    }

    [Fact]
    public void Buy_WithTheServiceDownStaysHeldAndIsCheckedAtTheNextQuery()
    {
        // With no server on the port the check fails and the purchase stays in GoogleIAB.Purchases
        // unconsumed; the second Init's inventory query then sends it to the server that is now
        // running.
        Init("public-key");
        GoogleIAB.PaidByTest = true;
        google.BuyProduct("gem_100");
        Assert.Single(GoogleIAB.Purchases);
        Assert.Empty(webService);

        using CashFlowServer server = new CashFlowServer(google.WebServiceURL);
        Init("public-key");
        Assert.Empty(GoogleIAB.Purchases);
        Assert.Equal(new[] { "1" }, webService);
    }
}
