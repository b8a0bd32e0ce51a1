// The host's part, which Unity plays in the game: load the scene, run frames, and call the
// scripts' public API as the game would.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Log files land under this temporary folder, and game.log is read back from it at the end.
Application.persistentDataPath = Directory.CreateTempSubdirectory("cashflow-example").FullName;
Application.platform = RuntimePlatform.Android;

LogManage.Init();
new GameObject("UIVIP");
GameObject cashFlow = new GameObject("CashFlow");
GoogleCashFlow google = cashFlow.AddComponent<GoogleCashFlow>();
MyCardCashFlow myCard = cashFlow.AddComponent<MyCardCashFlow>();
// Only listed products get a price, so gem_999 below shows up in no price line.
GoogleIAB.Listing["gem_100"] = "NT$30";
GoogleIAB.Listing["gem_500"] = "NT$150";
// Runs each component's Start before the scripts are linked and initialised.
Scene.RunFrame();

google.LinkEvent(
    text => Console.WriteLine("> web service: " + text),
    (name, data) => Console.WriteLine("> cash flow: " + name + " " + (data == null ? "" : Prime31.JsonExtensions.toJson(data))));
google.Init(new List<string> { "gem_100", "gem_500", "gem_999" }, "player01", 12, 3, "5", false, "example-public-key");
foreach (KeyValuePair<string, string> price in google.ProductPrice)
{
    Console.WriteLine("> price: " + price.Key + " = " + price.Value);
}
google.BuyProduct("gem_100");

myCard.Init("example-security-key", 101, 5, 12, "Server 12", 3, 1, "player01", "Hero", true);
myCard.PurchaseMyCard("150", "500 gems", "Server 12");
// LogManage writes captured log lines to its file on a frame after they were logged, so this frame
// must run before the log is decoded.
Scene.RunFrame();

string logFile = Path.Combine(Application.persistentDataPath, "game.log");
string decoded = logFile + ".txt";
LogManage.Decode_Log(logFile, decoded);
Console.WriteLine("> decoded log:");
Console.WriteLine(File.ReadAllText(decoded));
