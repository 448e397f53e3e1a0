using UnityEngine;
using Xunit;

// Job 12: the stores on the billing stand-ins, loaded and used from Lua through libStore.
public class StoreTests
{
    public StoreTests() { TestEnv.Reset(); }

    const string Code = @"
Store = require 'libStore.cs'
seen = ''
function OnEvent(name, x, y)
  if name == 'Load' then Store.AddProduct('ios.a', 'g.a'); Store.AddProduct('ios.a', 'g.b'); Store.LoadStore()
  elseif name == 'Buy' then Store.Purchase('g.a', 6, 500)
  elseif name == 'Event.StoreItems' then seen = seen .. 'items' .. #x .. (x[1] and x[1].GoogleID or '') .. ';'
  elseif name == 'Event.Buy.Responce' then seen = seen .. 'buy' .. tostring(x) .. ';' end
end";

    LuaRunner lua;

    // The game after login, its script run by the LuaRunner InsertGlobalLua puts on Global, on the given platform.
    void Start(RuntimePlatform platform, bool china = false)
    {
        string script = TestEnv.Script("StoreTest", Code);
        TestEnv.Start();
        Host.Platform = platform;
        Global.Instance.UseChinaMarket = china;
        lua = TestEnv.RunScript(script);
        EventManager.Fire("Load");
    }

    string Seen()
    {
        lua.Lua.GetGlobal("seen");
        string s = lua.Lua.ToString(-1);
        lua.Lua.Pop(1);
        return s;
    }

    // The platform (or the China market) picks the store; the stand-ins list no products, the fallback store its
    // pay-by-card entry, the China store the product IDs Lua added (a repeated ID once); buying fails.
    [Theory]
    [InlineData(RuntimePlatform.WindowsPlayer, false, "items1pay.by.creditcard;buyfalse;")]
    [InlineData(RuntimePlatform.Android, false, "items0;buyfalse;")]
    [InlineData(RuntimePlatform.IPhonePlayer, false, "items0;buyfalse;")]
    [InlineData(RuntimePlatform.Android, true, "items1g.a;")]
    public void LoadStoreListsTheProductsAndAPurchaseFails(RuntimePlatform platform, bool china, string expected)
    {
        Start(platform, china);
        if (china) new GameObject("LJSDK").AddComponent<LJSDK>();
        EventManager.Fire("Buy");
        Assert.Equal(expected, Seen());
        Assert.Equal(china, TestEnv.Logged("LJSDK: pay failed"));
    }

    // A failed purchase answered by Google billing or StoreKit shows the native message and reaches Lua as a failure.
    [Theory]
    [InlineData(RuntimePlatform.Android, "AndroidMessage: ")]
    [InlineData(RuntimePlatform.IPhonePlayer, "IOSNativePopUpManager: ")]
    public void PurchaseFailedByTheBillingReachesLua(RuntimePlatform platform, string popup)
    {
        Start(platform);
        if (platform == RuntimePlatform.Android)
            AndroidInAppPurchaseManager.instance.dispatch(AndroidInAppPurchaseManager.ON_PRODUCT_PURCHASED, new BillingResult(7, "already owned"));
        else
            IOSInAppPurchaseManager.instance.dispatch(IOSInAppPurchaseManager.TRANSACTION_COMPLETE, new IOSStoreKitResponse {
                productIdentifier = "ios.a", state = InAppPurchaseState.Failed, error = new IOSStoreKitError { code = 2, description = "cancelled" } });
        Assert.Equal("items0;buyfalse;", Seen());
        Assert.True(TestEnv.Logged(popup));
    }

    // An unconsumed Google purchase is sent for validation at set-up; the server's "not validated" leaves it
    // unconsumed, so no purchase result reaches Lua.
    [Fact]
    public void GooglePurchaseTheServerDoesNotValidateIsNotConsumed()
    {
        AndroidInAppPurchaseManager.instance.inventory.purchases.Add(new GooglePurchaseTemplate { SKU = "g.a", originalJson = "{}", signature = "sig" });
        Start(RuntimePlatform.Android);
        Assert.True(Host.RunUntil(() => TestEnv.Logged("OnEventGoogleServerValidationComplete"), 10f));
        Host.Step();
        Assert.True(TestEnv.Logged("OnEventGoogleServerValidationComplete: False"));
        Assert.Equal("items0;", Seen());
    }
}
