/*
 * A MonoBehaviour front end for server calls. Init stores a member URI and an API URI, builds a
 * BaseAPICall and a QueuedAPICall over it, and starts the queue's loop coroutine on this
 * component. The Act methods turn arguments into QueuedAPICall.RequestData entries that the loop
 * sends one dispatch at a time. Member calls POST to the member URI, while the other calls go to
 * the API URI. The class also builds an encrypted id/token query from the session cookie, drives a
 * websocket with a ping every 10 seconds while online, and exposes part of this API as static Lua
 * functions that forward to Global.Instance.Server.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net;
using UniLua;
using OpenSslCompat;
public class GsAPI : MonoBehaviour
{
    /// <summary>
    /// Passed to the BaseAPICall constructor in Init.
    /// </summary>
    public const string API_VERSION = "1.0";
    public const string LIB_NAME = "GsAPI.cs";
    
    private string mMemberURI;
    private string mApiURI;
    private BaseAPICall mBaseApi;
    private QueuedAPICall mQueuedApi;
    /// <summary>
    /// Update reads this flag through Global.Instance.Server rather than this instance; only while
    /// it is true do the timestamp refresh and the ping run.
    /// </summary>
    public bool IsOnline = false;
    /// <summary>
    /// Seconds accumulated toward the next websocket ping; it is reset to 0 at 10.
    /// </summary>
    private float mPingTimer = 0;


    public string ApiURI {
        get{
            return mApiURI;
        }
    }

    /// <summary>
    /// Must run before any Act, queue, retry or websocket method, because mBaseApi and mQueuedApi
    /// stay null until then; the loop coroutine is owned by this component.
    /// </summary>
    public void Init(string memberURI, string apiURI){
        mMemberURI = memberURI;
        mApiURI = apiURI;
        mBaseApi = new BaseAPICall(API_VERSION);
        mQueuedApi = new QueuedAPICall(mBaseApi);
        StartCoroutine(mQueuedApi.LoopApiCallQueue(this));
    }
    /// <summary>
    /// Only the URIs change; the existing queue and loop stay, and requests already queued keep the
    /// target they captured when they were enqueued.
    /// </summary>
    public void Reinit(string memberURI, string apiURI){
        mMemberURI = memberURI;
        mApiURI = apiURI;
    }
    /** 呼叫會員 api
     * @actName api 名稱
     * @data POST 帶入之資料集合
     * @exData 附加資訊
     */
    public void ActMemberApi(string actName, Dictionary<string, object> data, string exData = "")
    {
        // retry_on_neterr is false, so QueuedAPICall.Retry refuses this request when it is told
        // the failure was a connection error.
        var callData = new QueuedAPICall.RequestData();
        callData.target = mMemberURI;
        callData.type = "post";
        callData.actName = actName;
        callData.data = data;
        callData.ex = exData;
        callData.retry_on_neterr = false;
        mQueuedApi.Put(callData);
    }

    /** 呼叫非會員 api (GET)
     * @actName api 名稱
     * @data GET 帶入之參數集合
     * @exData 附加資訊
     */
    public void ActAsGet(string actName, string exData, params KeyValuePair<string, string>[] data) {
        // Builds "key=value" pairs joined by "&", escaping only the values; ("a","1"),("b","2")
        // gives "a=1&b=2", and an empty array gives an empty query.
        string query = string.Empty;
        for (int i = 0; i < data.Length; ++i) {
            if (query.Length > 0) {
                query += "&";
            }
            query += data[i].Key;
            query += "=";
            query += WWW.EscapeURL(data[i].Value);
        }
        var callData = new QueuedAPICall.RequestData();
        callData.target = mApiURI;
        callData.type = "get";
        callData.actName = actName;
        callData.query = query;
        callData.ex = exData;
        // GET requests may be resent on connection errors, within QueuedAPICall's retry limit.
        callData.retry_on_neterr = true;
        mQueuedApi.Put(callData);
    }
    
    /// <summary>
    /// No-op completion handler, so debug responses are discarded.
    /// </summary>
    void emptyCallBack(string err, string act, string pendingKey, string jsontext) {
    }
    public void ActAsDebugGet(string actName, string exData, params KeyValuePair<string, string>[] data){
        string query = string.Empty;
        for (int i = 0; i < data.Length; ++i) {
            if (query.Length > 0) {
                query += "&";
            }
            query += data[i].Key;
            query += "=";
            query += WWW.EscapeURL(data[i].Value);
        }
        // Skips the queue entirely: the request starts at once on Global's coroutine host, gets no
        // pending key in QueuedAPICall, and is not subject to its ordering or retry.
        Global.Instance.StartCoroutine(mBaseApi.Get(mApiURI, actName, query, exData, emptyCallBack, "debug"));
    }
    /** 呼叫非會員 api (POST)
     * @actName api 名稱
     * @data POST 帶入之資料集合
     * @exData 附加資訊
     */
    public void ActAsPost(string actName, Dictionary<string, object> data, string exData = "", bool addfirst = false, string apiVersion = null){
        var callData = new QueuedAPICall.RequestData();
        callData.target = mApiURI;
        callData.type = "post";
        callData.actName = actName;
        callData.data = data;
        callData.ex = exData;
        callData.retry_on_neterr = true;
        // Null by default; passed through to BaseAPICall.Post as the version argument.
        callData.version = apiVersion;
        // With addfirst the request jumps ahead of everything queued, but it still waits if
        // another request is pending.
        if(!addfirst){
            mQueuedApi.Put(callData);
        }else{
            mQueuedApi.AddFirst(callData);
        }
    }

    /// <summary>
    /// Used as the query provider for the websocket connection; both parts come from
    /// GetNoSessionAct.
    /// </summary>
    public string GetNoSessionActAsQuery(){
        string actId, token;
        this.GetNoSessionAct(out actId, out token);
        return "id=" + WWW.EscapeURL(actId) + "&token=" + WWW.EscapeURL(token);
    }
    /// <summary>
    /// Both outputs stay null when the cookie jar has nothing for mApiURI or has no "session"
    /// cookie; otherwise id is the encrypted device UDID and token is the encrypted session cookie
    /// value.
    /// </summary>
    public void GetNoSessionAct(out string id, out string token) {
        id = null;
        token = null;
        
        // System.Uri throws if mApiURI is null or not an absolute URI, so this needs Init to have
        // run with a full URI.
        CookieCollection cookies = HTTP.Request.cookies.GetCookies(new System.Uri(mApiURI));
        if (cookies == null)
            return;
        
        Cookie sessionCookie = cookies["session"];
        
        if (sessionCookie == null)
            return;
        
        id = Global.Instance.Cryptor.Encrypt(Global.Instance.UDID);
        token = Global.Instance.Cryptor.Encrypt(sessionCookie.Value);
    }
    /**
     * 清空延遲送出的封包
     */
    public void ClearAllQueuedCall(){
        // Clears delayed events and requests not yet sent; requests already dispatched remain
        // pending and still complete.
        DelayedEventManager.ClearDelayed();
        mQueuedApi.ClearAllQueuedCall();
    }
    /**
     * 重送封包
     * @param{string} PendingKey 送出時的 PendingKey
     * @return{bool} 是否重送成功
     */
    public bool Retry(string PendingKey, bool isConnectError){
        // Returns false when the key is unknown, when retries are exhausted, or when a connection
        // error hits a request with retry_on_neterr off.
        return mQueuedApi.Retry(PendingKey, isConnectError);
    }
    /**
     * 設定封包發送速度
     * @param{float} sec 等待時間
     */
    public void SetPacketWaitTime(float sec){
        // Seconds; the loop uses this both as its idle poll interval and as its wait while a POST
        // is blocked by a pending request.
        mQueuedApi.PacketWaitTime = sec;
    }
    /**
     * 設定全域 API Handle
     */
    public void SetGlobalErrorCallback(BaseAPICall.GlobalErrorCallback handle){
        mBaseApi.OnAnyApiCallError = handle;
    }
    /**
     * 設定封包發送站停止
     * @param{bool} stop 設定停止 =true
     */
    public void SetApiCallWorkerStop(bool stop){
        // Stopping pauses dispatch before the next dequeue and stops delayed-event firing;
        // unstopping here only resumes dispatch.
        mQueuedApi.SetWorkerStop(stop);
        if(stop){
            DelayedEventManager.StopFire();
        }
    }
    public bool IsApiCallWorkerStop(){
        return mQueuedApi.IsWorkerStop();
    }
    public bool IsQueueEmpty(){
        return mQueuedApi.IsEmpty();
    }

    /// <summary>
    /// Connects on channel "channel", asking GetNoSessionActAsQuery for the query string, on
    /// Global's coroutine host.
    /// </summary>
    public void StartWebSocket(){
        Global.Instance.StartCoroutine(mBaseApi.WebSocketConnect(
            mApiURI, 
            "channel",
            Global.Instance.Server.GetNoSessionActAsQuery,
            Global.Instance));
    }
    public void WebSocketDisconnect(){
        mBaseApi.WebSocketDisconnect();
    }
    public void WebSocketSend(string data){
        mBaseApi.WebSocketSend(data);
    }
    /// <summary>
    /// While online, each frame advances TimeStamp and the ping timer; at 60 fps that is about 600
    /// frames per "check" ping, and the accumulated time is kept, not advanced, while offline.
    /// </summary>
    void Update(){
        if(Global.Instance.Server.IsOnline){
            TimeStamp.Update();
            mPingTimer += Time.deltaTime;
            if(mPingTimer >= 10f){
                mPingTimer = 0;
                mBaseApi.WebSocketSendPing("check");
            }
        }
    }


    #region LuaCallJson helper

    // excute from Lua
    public static int OpenLib(ILuaState lua) 
    {
        // Only these six functions are visible to Lua under this library.
        var define = new NameFuncPair[] {
            new NameFuncPair("ActAsGet", ActAsGet),
            new NameFuncPair("ActAsPost", ActAsPost),
            new NameFuncPair("SetPacketWaitTime", SetPacketWaitTime),
            new NameFuncPair("IsRequestQueueEmpty", IsRequestQueueEmpty),
            new NameFuncPair("StartWebSocket", StartWebSocket),
            new NameFuncPair("WebSocketSend", WebSocketSend),
        };
        
        // Leaves the new library table on the Lua stack, and returning 1 hands that one table back
        // to Lua.
        lua.L_NewLib(define);
        
        return 1;
    }
    /** Lua GsAPI:ActAsGet() 對應
     *	@brief Act_as_get
     * 	@callFromLua void ActAsGet(string actName, map{string, string} data, string exData)
     *	@str actName api 名稱
     * @table data GET 帶入之參數集合，若無需求，傳入空 table 即可 {}
     * @str exData 附加資訊，預設 ""
     */ 
    public static int ActAsGet(ILuaState lua) {
        // Parameter 2 is optional: anything but a table sends no parameters. Keys must be strings
        // and values strings or numbers; numbers go through double.ToString, so 3 becomes "3".
        // Lua's traversal order is unspecified, so query parameter order is not fixed.
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void ActAsGet(string actName, map{string, string} data, string exData) Request 1+ param.");
        
        // api action name
        string actName = lua.L_CheckString(1);
        
        // GET parameters setting
        var getData = new List<KeyValuePair<string,string>>();
        if (lua.Type(2) == LuaType.LUA_TTABLE) {
            // Standard lua_next walk: nil starts it, each Next pushes a key and a value, and
            // popping only the value leaves the key for the next step; keys are read only when
            // already strings, so they are never converted in place mid-walk.
            lua.PushNil();
            while (lua.Next(2)) {
                string key = string.Empty;
                if (lua.Type(-2) == LuaType.LUA_TSTRING) {
                    key = lua.ToString(-2);
                } else {
                    LuaRunner.Assert(lua, false, "ActAsPost() param #2 table key only support string type.");
                }
                
                string value = string.Empty;
                if (lua.Type(-1) == LuaType.LUA_TSTRING) {
                    value = lua.ToString(-1);
                } else if (lua.Type(-1) == LuaType.LUA_TNUMBER) {
                    value = lua.ToNumber(-1).ToString();
                } else {
                    LuaRunner.Assert(lua, false, "ActAsPost() param #2 table value only support string or number type.");
                }
                
                getData.Add(new KeyValuePair<string, string> (key, value));
                lua.Pop(1);
            }
        }
        
        // param3 - optional - exData : additional data
        string exData = string.Empty;
        // exData is read only when a third argument exists; L_CheckString raises a Lua error if it
        // is not a string or number.
        if (lua.GetTop() >= 3) {
            exData = lua.L_CheckString(3);
        }
        
        // Forwards to the GsAPI instance registered on Global.Instance, not to any object tied to
        // this library.
        Global.Instance.Server.ActAsGet(actName, exData, getData.ToArray());
        
        return 0;
    }
    /** Lua GsAPI:ActAsPost() 對應
     * @brief ActAsPost
     * @callFromLua API void ActAsPost(string actName, map data, string exData)
     * @str actName api 名稱
     * @table params POST 帶入的參數集合
     * @str exData 附加資訊，預設 ""
     */
    public static int ActAsPost(ILuaState lua) {
        // Parameter 2 is required to be a table here; values are stored as strings, so numbers are
        // posted in their string form. Lua table keys are unique, so Dictionary.Add cannot hit a
        // duplicate key.
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void ActAsGet(string actName, map{string, string} data, string exData) Request 2 param.");
        lua.L_CheckType(2, LuaType.LUA_TTABLE);

        // api action name
        string actName = lua.L_CheckString(1);
        
        // POST parameters setting
        var postData = new Dictionary<string, object>();
        lua.PushNil();
        while (lua.Next(2)) {
            string key = string.Empty;
            if (lua.Type(-2) == LuaType.LUA_TSTRING) {
                key = lua.ToString(-2);
            } else {
                LuaRunner.Assert(lua, false, "ActAsPost() param #2 table key only support string type.");
            }
            
            string value = string.Empty;
            if (lua.Type(-1) == LuaType.LUA_TSTRING) {
                value = lua.ToString(-1);
            } else if (lua.Type(-1) == LuaType.LUA_TNUMBER) {
                value = lua.ToNumber(-1).ToString();
            } else {
                LuaRunner.Assert(lua, false, "ActAsPost() param #2 table value only support string or number type.");
            }

            postData.Add(key, value);
            lua.Pop(1);
        }
        
        // param3 - optional - exData : additional data
        string exData = string.Empty;
        if (lua.GetTop() >= 3) {
            exData = lua.L_CheckString(3);
        }
        
        // Queued at the back with the default version.
        Global.Instance.Server.ActAsPost(actName, postData, exData);
        return 0;
    }
    /** Lua GsAPI:SetPacketWaitTime() 對應
     * @brief Set wait time between each APi send.
     * @callFromLua API void SetPacketWaitTime(double sec)
     * @num sec Change the waiting time
     */
    public static int SetPacketWaitTime(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void SetPacketWaitTime(double sec) Request 1 param.");
        // Seconds, narrowed to float for QueuedAPICall.
        double sec = lua.L_CheckNumber(1);
        
        Global.Instance.Server.SetPacketWaitTime((float)sec);
        return 0;
    }
    /** Lua GsAPI:IsRequestQueueEmpty() 對應
     * @callFromLua API bool IsRequestQueueEmpty()
     * @return bool True is queue is empty, else False
     */
    public static int IsRequestQueueEmpty(ILuaState lua) {
        // True when nothing is waiting to be sent; dispatched requests that are still in flight
        // are not counted.
        lua.PushBoolean(Global.Instance.Server.IsQueueEmpty());
        return 1;
    }
    public static int WebSocketSend(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void WebSocketSend(string data) Request 1 param.");
        string data = lua.L_CheckString(1);
        
        Global.Instance.Server.WebSocketSend(data);
        return 0;
    }
    public static int StartWebSocket(ILuaState lua) {
        Global.Instance.Server.StartWebSocket();
        return 0;
    }
    #endregion LuaCallJson helper
    
}
