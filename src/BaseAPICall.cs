using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Sends one server call over HTTP and hands its reply to a callback; also holds the web socket
/// channel. Targets carry the placeholders &lt;act&gt; and &lt;ver&gt;.
/// </summary>
public class BaseAPICall {
	// Called for every failed call before its callback, e.g. to retry it (GsAPI.Retry).
	public delegate void GlobalErrorCallback(string err, string act, string pendingKey, bool isConnectError);

	// "<kernel version>,<bundle version>", sent with every call as the header "Client-Version".
	public static string ClientVersion = CurrentBundleVersion.version.ToString();

	public GlobalErrorCallback OnAnyApiCallError;

	private string mApiVersion;
	private ClientWebSocket mSocket;
	private Task mSending = Task.CompletedTask;

	public BaseAPICall(string apiVersion) {
		mApiVersion = apiVersion;
	}

	private string MakeURI(string target, string act, string version) {
		return target.Replace("<act>", act).Replace("<ver>", string.IsNullOrEmpty(version) ? mApiVersion : version);
	}

	private static string AddQuery(string uri, string query) {
		if (string.IsNullOrEmpty(query)) {
			return uri;
		}
		return uri + (uri.Contains("?") ? "&" : "?") + query;
	}

	public IEnumerator Get(string target, string act, string query, string pendingKey, Action<string, string, string, string> callback, string version) {
		HTTP.Request req = new HTTP.Request("GET", AddQuery(MakeURI(target, act, version), query));
		return Send(req, act, pendingKey, callback);
	}

	// The fields go as an application/x-www-form-urlencoded body.
	public IEnumerator Post(string target, string act, Dictionary<string, object> data, string pendingKey, Action<string, string, string, string> callback, string version) {
		StringBuilder form = new StringBuilder();
		if (data != null) {
			foreach (KeyValuePair<string, object> kv in data) {
				if (form.Length > 0) {
					form.Append('&');
				}
				form.Append(Uri.EscapeDataString(kv.Key)).Append('=');
				form.Append(Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture) ?? string.Empty));
			}
		}
		HTTP.Request req = new HTTP.Request("POST", MakeURI(target, act, version));
		req.headers.Add("Content-Type", "application/x-www-form-urlencoded");
		req.bytes = Encoding.UTF8.GetBytes(form.ToString());
		return Send(req, act, pendingKey, callback);
	}

	// Calls back (null, act, pendingKey, body) on a 200 reply, else (error text, act, pendingKey, null).
	private IEnumerator Send(HTTP.Request req, string act, string pendingKey, Action<string, string, string, string> callback) {
		req.headers.Add("Client-Version", ClientVersion);
		yield return req.Send();

		string err = null;
		string body = null;
		if (req.exception != null) {
			err = req.exception.Message;
		} else if (req.response.status != 200) {
			err = req.response.status + " " + req.response.Text;
		} else {
			body = req.response.Text;
		}
		if (err != null) {
			Debug.LogWarning("API " + act + " error: " + err);
			if (OnAnyApiCallError != null) {
				OnAnyApiCallError(err, act, pendingKey, req.exception != null);
			}
		}
		callback(err, act, pendingKey, body);
	}

	/// <summary>
	/// Opens the channel &lt;act&gt; = channel at uri (as ws://) with the query from queryBuilder and
	/// the session cookie, then, while it is open and owner lives, fires each received message like
	/// a reply body: a JSON list of instructions [eventName, args...].
	/// </summary>
	public IEnumerator WebSocketConnect(string uri, string channel, Func<string> queryBuilder, MonoBehaviour owner) {
		WebSocketDisconnect();
		string httpUri = AddQuery(MakeURI(uri, channel, null), queryBuilder());
		Uri wsUri = new Uri("ws" + httpUri.Substring(4));
		ClientWebSocket socket = new ClientWebSocket();
		mSocket = socket;
		string cookie = HTTP.Request.cookies.GetCookieHeader(new Uri(httpUri));
		if (!string.IsNullOrEmpty(cookie)) {
			socket.Options.SetRequestHeader("Cookie", cookie);
		}

		Task connect = socket.ConnectAsync(wsUri, CancellationToken.None);
		while (!connect.IsCompleted) {
			yield return null;
		}
		if (connect.Exception != null || socket.State != WebSocketState.Open) {
			Debug.LogWarning("WebSocket " + wsUri + " failed: " + (connect.Exception != null ? connect.Exception.GetBaseException().Message : socket.State.ToString()));
			if (mSocket == socket) {
				mSocket = null;
			}
			socket.Dispose();
			yield break;
		}

		ConcurrentQueue<string> received = new ConcurrentQueue<string>();
		Task receiving = Task.Run(() => Receive(socket, received));
		while (owner != null && mSocket == socket && (!receiving.IsCompleted || !received.IsEmpty)) {
			string text;
			while (received.TryDequeue(out text)) {
				HandleMessage(channel, wsUri.ToString(), text);
			}
			yield return null;
		}
		if (mSocket == socket) {
			WebSocketDisconnect();
		}
	}

	// Runs on a worker thread: queues every text message until the socket closes.
	private static async Task Receive(ClientWebSocket socket, ConcurrentQueue<string> received) {
		byte[] buffer = new byte[8192];
		System.IO.MemoryStream message = new System.IO.MemoryStream();
		try {
			while (socket.State == WebSocketState.Open) {
				WebSocketReceiveResult r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close) {
					break;
				}
				message.Write(buffer, 0, r.Count);
				if (r.EndOfMessage) {
					if (r.MessageType == WebSocketMessageType.Text) {
						received.Enqueue(Encoding.UTF8.GetString(message.ToArray()));
					}
					message.SetLength(0);
				}
			}
		} catch (Exception) {
			// Aborted by WebSocketDisconnect or the connection dropped.
		}
	}

	private static void HandleMessage(string channel, string target, string text) {
		List<object> list = Json.Deserialize(text) as List<object>;
		if (list == null) {
			Debug.LogWarning("WebSocket message is not a JSON list: " + text);
			return;
		}
		QueuedAPICall.RequestData req = new QueuedAPICall.RequestData();
		req.target = target;
		req.actName = channel;
		foreach (object each in list) {
			List<object> instruct = each as List<object>;
			if (instruct == null || instruct.Count == 0 || !(instruct[0] is string)) {
				Debug.LogWarning("WebSocket instruction without an event name: " + text);
				continue;
			}
			EventManager.Fire(req, null, instruct);
		}
	}

	public void WebSocketDisconnect() {
		if (mSocket != null) {
			mSocket.Abort();
			mSocket.Dispose();
			mSocket = null;
		}
	}

	// Sends one text message; sends go out one after another. Nothing is sent while closed.
	public void WebSocketSend(string data) {
		ClientWebSocket socket = mSocket;
		if (socket == null || socket.State != WebSocketState.Open) {
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		mSending = mSending.ContinueWith(t => socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
	}

	// The server answers the text "ping" with Event.City.Pong; the tag names the caller only.
	public void WebSocketSendPing(string tag) {
		WebSocketSend("ping");
	}
}
