using UnityEngine;
using UniLua;

/// <summary>
/// The store library Lua reaches by require "libStore.cs": AddProduct registers China-market product
/// IDs (before LoadStore), LoadStore builds the store of the market or platform, which publishes
/// "Event.StoreItems", and Purchase buys a product; the store answers "Event.Buy.Responce".
/// </summary>
public class libStore
{
	public const string LIB_NAME = "libStore.cs";

	private static ChinaStore mChinaStore = null;

	public static int OpenLib(ILuaState lua)
	{
		NameFuncPair[] funcs = {
			new NameFuncPair("AddProduct", AddProduct),
			new NameFuncPair("LoadStore", LoadStore),
			new NameFuncPair("Purchase", Purchase)
		};
		lua.L_NewLib(funcs);
		return 1;
	}

	// void LoadStore()
	public static int LoadStore(ILuaState lua)
	{
		// A rebuilt store replaces the China store of an earlier load.
		mChinaStore = null;
		if (Global.Instance.UseChinaMarket) {
			mChinaStore = new ChinaStore();
		} else if (Application.platform == RuntimePlatform.Android) {
			new GoogleStore();
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			new IOSStore();
		} else {
			LoadOtherStore();
		}
		return 0;
	}

	// Also the fallback when Google billing cannot be set up.
	public static void LoadOtherStore()
	{
		new OtherStore();
	}

	// void AddProduct(string itunesID, string googleID)
	public static int AddProduct(ILuaState lua)
	{
		LuaRunner.Assert(lua, lua.GetTop() >= 2, "void AddProduct(string itunesID, string googleID) Request 2 param.");
		ChinaStore.addProduct(lua.ToString(1), lua.ToString(2));
		return 0;
	}

	// void Purchase(string googleID, int rmbyuan, int value): paid through the China-market SDK, else
	// asked of Google billing or StoreKit, whose answer reaches the store's purchase handler; the
	// fallback store has no purchase, so it fails at once.
	public static int Purchase(ILuaState lua)
	{
		LuaRunner.Assert(lua, lua.GetTop() >= 3, "void Purchase(string googleID, int rmbyuan, int value) Request 3 param.");
		if (mChinaStore != null) {
			mChinaStore.purchase(lua.ToString(1), lua.ToInteger(2), lua.ToInteger(3));
		} else if (Application.platform == RuntimePlatform.Android) {
			SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(lua.ToString(1));
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			IOSInAppPurchaseManager.instance.buyProduct(lua.ToString(1));
		} else {
			Debug.Log("libStore: no purchase in this store: " + lua.ToString(1));
			EventManager.Fire("Event.Buy.Responce", false);
		}
		return 0;
	}
}
