/*
 * Gives any GameObject a string-keyed dictionary of arbitrary values, stored on an ObjectUserData
 * component. The component is created on first access, so callers never add it themselves.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Objectに対してデータを記録するためのObjectUserDataクラス
/// </summary>
public class ObjectUserData : MonoBehaviour 
{
	/// <summary>
	/// ユーザーデータを表すDictionary型変数
	/// </summary>
	public Dictionary<string, object> UserData = new Dictionary<string,object>();

	/// <summary>
	/// GameObjectのObjectUserDataを取得する
	/// </summary>
	/// <returns>GameObjectに関連づけられているDictionary型変数</returns>
	public static Dictionary<string, object> Get(GameObject go)
	{
		var data = go.GetComponent<ObjectUserData>();

		if (data == null)
		{
			// Added on demand, so even a read through Get or GetString leaves the component on the
			// object.
			data = go.AddComponent<ObjectUserData>();
		}

		return data.UserData;
	}

	/// <summary>
	/// 指定されたキーが示すObjectUserDataを文字列型にして返す
	/// </summary>
	public static string GetString(GameObject go, string key)
	{
		var data = go.GetComponent<ObjectUserData>();
		if (data == null)
		{
			data = go.AddComponent<ObjectUserData>();
		}
		var userData = data.UserData;
		object value;
		if (userData.TryGetValue(key, out value)){
			// Returns null both when the key is absent and when the stored value is not a string,
			// because 'as' never throws.
			return value as string;
		}
		return null;
	}
}
