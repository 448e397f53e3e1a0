/*
 * A FIFO of RequestData drained by the LoopApiCallQueue coroutine. Each dispatched request gets a
 * numeric string key in mPendingRequest until HandleOnFinishOneCall or Retry removes it. GETs
 * launch without waiting, while a POST starts only when nothing is pending and is awaited, so it
 * never overlaps another outstanding request. Successful JSON lists of instructions go to
 * EventManager.Fire; other bodies raise a relogin message box.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MiniJSON;

public class QueuedAPICall {

    BaseAPICall mApiBase;
    /// <summary>
    /// Increments once per dispatch, producing keys "0", "1", "2", and so on.
    /// </summary>
    private int mNextPendingKey = 0;
    private bool mStopHttpCall = false;
    
    /// <summary>
    /// A struct, so queue and pending entries are copies; Retry edits its own copy and re-queues
    /// it.
    /// </summary>
    public struct RequestData {
        public string target;
        public string type;
        public string actName;
        public Dictionary<string, object> data;
        public string query;
        public string version;
        /// <summary>
        /// 0 on first send; Retry raises it, and sends with 1 or 2 wait one second first.
        /// </summary>
        public int retry_count;
        public bool retry_on_neterr;
        public string ex;
        public string ex2;
    }

    private LinkedList<RequestData> mReqQueue = new LinkedList<RequestData> ();
    /// <summary>
    /// Requests that have been dispatched and not yet finished or retried.
    /// </summary>
    private Dictionary<string, RequestData> mPendingRequest = new Dictionary<string, RequestData> ();

    public float PacketWaitTime = 0.01f;
    
    public QueuedAPICall(BaseAPICall api){
        mApiBase = api;
    }
    
    public void Put(RequestData data){
        mReqQueue.AddLast(data);
    }
    public void AddFirst(RequestData data){
        mReqQueue.AddFirst(data);
    }
    public bool IsEmpty(){
        return mReqQueue.Count == 0;
    }
    public void ClearAllQueuedCall(){
        mReqQueue.Clear();
    }
    public void SetWorkerStop(bool bStop){
        mStopHttpCall = bStop;
    }
    public bool IsWorkerStop(){
        return mStopHttpCall;
    }
    /**
     * 重送
     * @param{string} pendingKey Retry 回傳資訊 id
     * @return{bool} 重送是否成功加入隊列
     */
    public bool Retry(string pendingKey, bool isConnectError){
        // The entry is removed before the checks, so a refused retry also drops it. On the third
        // Retry the count goes from 2 to 3 and is refused, which allows at most two resends.
        if(!mPendingRequest.ContainsKey(pendingKey)){
            return false;
        }
        RequestData retryCallData = mPendingRequest[pendingKey];
        mPendingRequest.Remove(pendingKey);
        retryCallData.retry_count ++;
        if(retryCallData.retry_count > 2){
            return false;
        }
        if(!retryCallData.retry_on_neterr && isConnectError){
            return false;
        }
        Debug.Log("Retry:"+retryCallData.retry_count+", "+retryCallData.actName);
        mReqQueue.AddFirst(retryCallData);
        return true;
    }

    /// <summary>
    /// Unknown keys are ignored, for example after Retry already took the entry. On error the
    /// request is only dropped from pending.
    /// </summary>
    private void HandleOnFinishOneCall(string err_num, string act, string pendingKey, string jsontext){
        //PendingKey 找回原始 CallData
        if(!mPendingRequest.ContainsKey(pendingKey)){
            return;
        }
        RequestData calldata = mPendingRequest[pendingKey];
        mPendingRequest.Remove(pendingKey);
        //分析、轉發
        if(err_num == null){
            
            // Check empty string
            if(jsontext == string.Empty){
                // An empty successful body fires no events.
                return;
            }
            // Decode json, if parse failed, show again message box
            object obj = Json.Deserialize(jsontext);
            if(obj is List<object>){
                /**
                 * 轉發 Proto 指令事件
                 * ["fire",["PlayerAdvertise.SetSettingOk",{"err_num":0,"err_type":"BATTLE_AD","err_msg":"","ad_position_id":"6"}]]
                 * 該列表項目不為 List<object> ，或為空，或首元素不為字串，則警告格式不正確
                 */
                List<object> readlist = (List<object>)obj;
                // A malformed element shows the box, but later elements are still fired.
                foreach(var each in readlist){
                    List<object> instruct = each as List<object>;
                    if(instruct == null || instruct.Count == 0 || !(instruct[0] is string)){
                        Global.Instance.ShowReloginMessageBox("Error", "Server json not include 'EventName': "+jsontext.Substring(0, jsontext.Length > 400 ? 400 : jsontext.Length).Replace("\n", string.Empty), "Again");
                    }else{
                        EventManager.Fire(calldata, err_num, instruct);
                    }
                }
            }else if(jsontext.Contains("cmccportal.aicent.net")){
                Debug.LogError("Cannot decode json text, wifi cmcc: "+jsontext.Replace("\n", string.Empty));
                Global.Instance.ShowReloginMessageBox("Error", "无法连接到网络，检测到你的Wifi连接着CMCC，该Wifi没有连入因特网的权限。", "Again");
            }else if(jsontext.Contains("wlan.ct10000.com")){
                Debug.LogError("Cannot decode json text, wifi 天翼: "+jsontext.Replace("\n", string.Empty));
                Global.Instance.ShowReloginMessageBox("Error", "无法连接到网络，检测到你的Wifi连接着电信收费Wifi，该Wifi没有连入因特网的权限。", "Again");
            }else if(jsontext.Contains("114so.cn")){
                Debug.LogError("Cannot decode json text, 114so: "+jsontext.Replace("\n", string.Empty));
                Global.Instance.ShowReloginMessageBox("Error", "无法连接到网络，可能DNS解析失败，请重试。", "Again");
            }else{
                Debug.LogError("Cannot decode json text: "+jsontext.Replace("\n", string.Empty));
                Global.Instance.ShowReloginMessageBox("Error", Localization.Get("CannotDecodeJson"), "Again");
            }
        }
    }
    /** 
     * 連線管理程序
     * 
     * 此函式為內部用，用來管理連線封包
     */
    public IEnumerator LoopApiCallQueue(MonoBehaviour parent){
        // The front item blocks everything behind it. A retried POST waiting on a pending request
        // pays the one-second retry delay on every pass, on top of PacketWaitTime.
        while(true){
            //不處理
            if(mStopHttpCall){
                yield return 0;
                continue;
            }
            //隊列中沒有 queue
            if(mReqQueue.Count == 0){
                yield return new WaitForSeconds(PacketWaitTime);
                continue;
            }
            RequestData calldata = mReqQueue.First.Value;
            if(calldata.retry_count > 0 && calldata.retry_count <= 2){
                yield return new WaitForSeconds(1); //delay 1sec when retry.
            }
            if(calldata.type != "get" && mPendingRequest.Count > 0){
                yield return new WaitForSeconds(PacketWaitTime);
                continue;
            }
            mReqQueue.RemoveFirst();
            // A key is assigned only at dispatch, so queued requests have none.
            string pendingKey = System.Convert.ToString(mNextPendingKey ++);
            mPendingRequest.Add(pendingKey, calldata);
            if(calldata.type == "get"){
                // Not awaited, so several GETs can be in flight at once.
                parent.StartCoroutine(mApiBase.Get(
                    calldata.target, 
                    calldata.actName, 
                    calldata.query, 
                    pendingKey,
                    this.HandleOnFinishOneCall,
                    calldata.version));
            }else{
                // Awaited, so the loop resumes only after the Post coroutine ends.
                yield return parent.StartCoroutine(mApiBase.Post(
                    calldata.target, 
                    calldata.actName, 
                    calldata.data, 
                    pendingKey,
                    this.HandleOnFinishOneCall,
                    calldata.version));
            }
        }
    }
}
