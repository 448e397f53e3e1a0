/*
 * Estimates server time as the server time recorded at the last sync plus the local UTC seconds
 * passed since then. Update must be called every frame; once more than 100 seconds have passed, it
 * sends a ping. Pong and SetOffset each record a server time together with the local moment it was
 * taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeStamp {
  static double mLastPing = 0.0;
  static double mLastPong = 0.0;
  static double mLastPongServerTimer = 0.0;
  static double mTimer = 0.0;
  /// <summary>
  /// Until the first sync, mLastPongServerTimer is 0, so getServerTimeStamp returns the seconds
  /// since this class was first used.
  /// </summary>
  static TimeStamp() {
    EventManager.Subscribe("Event.City.Pong", Pong, false);
    Reset();
    System.DateTime origTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    mLastPong = (System.DateTime.UtcNow - origTime).TotalSeconds;
  }

  public static void Reset() {
    mTimer = 0.0;
    mLastPing = Time.time;
  }

  static void Ping() {
    mTimer = 0;
    mLastPing = Time.time;
    var post_data = new List<KeyValuePair<string, string>>();
    Global.Instance.Server.ActAsGet("ping", string.Empty, post_data.ToArray());
  }

  public static void Pong(EventManager.ResponseData res) {
    // Only a pong that answers an outstanding ping counts, and setting mLastPing to -1 makes later
    // repeats get ignored. Example: a ping at Time.time 10 and a pong at 10.4 give a lag of 0.2,
    // so a server time of 1000 is stored as 999.8.
    if(mLastPing >= 0.0) {
      double serverTimer = Helper.GMTTimetoUNIX(res.data[1].ToString());
      double lag = Time.time - mLastPing;
      lag /= 2.0;
      mLastPongServerTimer = serverTimer - lag;
      System.DateTime origTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
      mLastPong = (System.DateTime.UtcNow - origTime).TotalSeconds;
      Debug.Log("Lag: " + lag);
      mLastPing = -1.0f;
    }
  }
  public static void SetOffset( double serverTime){
    mLastPongServerTimer = serverTime;
    System.DateTime origTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    mLastPong = (System.DateTime.UtcNow - origTime).TotalSeconds;
  }

  public static double getServerTimeStamp() {
    System.DateTime origTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    System.TimeSpan result = System.DateTime.UtcNow - origTime;
    return result.TotalSeconds - mLastPong + mLastPongServerTimer;
  }

	public static void Update () {
    mTimer += Time.deltaTime;
    if(mTimer > 100.0) {
      mTimer = 0.0;
      Ping();
    }
	}
}
