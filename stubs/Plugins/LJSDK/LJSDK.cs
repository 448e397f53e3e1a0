// Stand-in for the China-market channel SDK wrapper (LJSDK): no sign-in is available and payments fail.
using UnityEngine;

public class LJSDK : MonoBehaviour
{
    public static LJSDK Instance;

    void Awake()
    {
        Instance = this;
    }

    // The game waits for "Event.ChinaLogin.Result"; without a channel account it never comes.
    public void Login(string customParams)
    {
        Debug.Log("LJSDK: channel sign-in is not available");
    }

    public void pay(int amountFen, string itemName, int count, string callBackInfo, string notifyURI)
    {
        Debug.Log("LJSDK: pay failed: " + itemName + " x" + count + " (" + amountFen + " fen)");
    }

    public string getChannelLabel()
    {
        return "standin";
    }

    public void setExtData(string type, string roleId, string roleName, int roleLevel, int zoneId, string zoneName,
        int balance, int vip, string partyName)
    {
    }
}
