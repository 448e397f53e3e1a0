using UnityEngine;
using Xunit;

// The stores on the billing stand-ins, loaded and used from Lua through libStore.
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

    // A purchase goes to Google billing or StoreKit; their unpaid answer reaches the store's own handler, which shows
    // the native message and tells Lua the purchase failed.
    [Theory]
    [InlineData(RuntimePlatform.Android, "Purchased Responce: 1 Not paid: g.a", "AndroidMessage: ")]
    [InlineData(RuntimePlatform.IPhonePlayer, "STORE KIT GOT BUY: g.a", "OnTransactionFailed Payment not made")]
    public void PurchaseFailedByTheBillingReachesLua(RuntimePlatform platform, string handled, string failed)
    {
        Start(platform);
        EventManager.Fire("Buy");
        Assert.Equal("items0;buyfalse;", Seen());
        Assert.True(TestEnv.Logged(handled) && TestEnv.Logged(failed));
        Assert.False(TestEnv.Logged("no purchase in this store"));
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
