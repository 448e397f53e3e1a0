using System.Net.NetworkInformation;
using UnityEngine;

/// <summary>
/// The ids a player logs in with. The account id is kept in the "UDID" PlayerPref, which starts as
/// the device id and may be replaced (see Login.KeyNotMatchCallback).
/// </summary>
public static class UDID {
	public static string myDeviceUniqueIdentifier() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// The stored account id; the device id is stored first when there is none.
	/// </summary>
	public static string ReadLocal() {
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("UDID", string.Empty))) {
			PlayerPrefs.SetString("UDID", myDeviceUniqueIdentifier());
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString("UDID");
	}

	/// <summary>
	/// The hardware address of the first network interface that has one, else the device id.
	/// </summary>
	public static string mac() {
		foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) {
			if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) {
				continue;
			}
			string addr = ni.GetPhysicalAddress().ToString();
			if (addr.Length > 0 && addr.Trim('0').Length > 0) {
				return addr;
			}
		}
		return myDeviceUniqueIdentifier();
	}

	/// <summary>
	/// The link step after login: links the account id to the platform's game network. On iOS that is
	/// Game Center, whose sign-in links the account; the desktop player's network has nothing to link
	/// and reports "Event.LinkUDID.OK".
	/// </summary>
	public static void ReadLink() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			IOSGameNetwork.Init();
		} else {
			CommonGameNetwork.LinkUDID();
		}
	}
}
