using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MyCardCashFlowTests
{
    readonly List<string> javaCalls = new List<string>();

    public MyCardCashFlowTests()
    {
        Scene.Load();
        // Only the log callback sees these calls, so each test keeps its own list of the condition
        // texts that start with AndroidJavaClass.
        Application.RegisterLogCallback((condition, stackTrace, type) =>
        {
            if (condition.StartsWith("AndroidJavaClass")) javaCalls.Add(condition);
        });
    }

    static MyCardCashFlow Started(RuntimePlatform platform)
    {
        Application.platform = platform;
        MyCardCashFlow myCard = new GameObject("MyCard").AddComponent<MyCardCashFlow>();
        Scene.RunFrame();
        return myCard;
    }

    [Fact]
    public void Purchase_CallsStartWebViewWithTheSdkArguments()
    {
        MyCardCashFlow myCard = Started(RuntimePlatform.Android);
        myCard.Init("key-1", 101, 5, 12, "Realm", 3, 1, "acc", "Hero", true);
        myCard.PurchaseMyCard("150", "gems", "Server 12");
        // The server name in the call comes from PurchaseMyCard, not the "Realm" given to Init,
        // and the first argument ends in 17 digits the test leaves open.
        Assert.Matches(@"^AndroidJavaClass\.CallStatic tw\.com\.mycard\.mycardsdk_unity\.MainActivity\.StartWebView\("
            + @"00501200301\d{17}, gems, 150, 101, 12, Server 12, acc, Hero, 1, key-1, true, true\)$", Assert.Single(javaCalls));
    }

    [Fact]
    public void Purchase_CallsNothingBeforeInitOrOffAndroid()
    {
        Started(RuntimePlatform.Android).PurchaseMyCard("150", "gems", "Server 12");
        MyCardCashFlow offAndroid = Started(RuntimePlatform.LinuxPlayer);
        offAndroid.Init("key-1", 101, 5, 12, "Realm", 3, 1, "acc", "Hero", false);
        offAndroid.PurchaseMyCard("150", "gems", "Server 12");
        Assert.Empty(javaCalls);
    }
}
