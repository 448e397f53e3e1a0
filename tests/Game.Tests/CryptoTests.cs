using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using OpenSslCompat;
using UnityEngine;
using Xunit;

// Session encryption.
public class CryptoTests : IDisposable
{
    readonly List<EventManager.ResponseData> logins = new List<EventManager.ResponseData>();

    public CryptoTests() { TestEnv.Reset(); EventManager.OnAnyFire += Record; }
    public void Dispose() { EventManager.OnAnyFire -= Record; }
    void Record(EventManager.ResponseData res) { if ((string)res.data[0] == "Event.Login.Result") logins.Add(res); }

    // The login POST's pswd is the session password RSA-encrypted for the server (one 2048-bit block, new at
    // each attempt); its token is the UDID, encrypted with that password as openssl enc does.
    [Fact]
    public void LoginSendsTheSessionPasswordAndTheEncryptedUdid()
    {
        GameServerHost.LoginReply = "timeout";
        TestEnv.Start();
        Assert.Equal(2, logins.Count);
        byte[] first = Convert.FromBase64String((string)logins[0].req.data["pswd"]);
        byte[] second = Convert.FromBase64String((string)logins[1].req.data["pswd"]);
        Assert.Equal(256, first.Length);
        Assert.NotEqual(first, second);

        string password = (string)typeof(Cryptor).GetField("mPassword", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Global.Instance.Cryptor);
        byte[] token = Convert.FromBase64String((string)logins[1].req.data["token"]);
        Assert.Equal("Salted__", Encoding.ASCII.GetString(token, 0, 8));
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, new OpenSslCompatAES(password, token[8..16], "MD5", 1).Decrypt(token[16..]));
    }

    // Expected values from `openssl enc -aes-256-cbc -md md5 -S 0102030405060708 -k secret -P` (key, iv),
    // read in two pieces that split a hash block, and `printf 'hello openssl' | openssl enc -aes-128-cbc
    // -md md5 -S 0102030405060708 -k secret -a`.
    [Fact]
    public void DerivedKeyAndCipherTextMatchOpenSsl()
    {
        byte[] salt = { 1, 2, 3, 4, 5, 6, 7, 8 };
        var derive = new OpenSslCompatDeriveBytes(Encoding.UTF8.GetBytes("secret"), salt, "MD5", 1);
        Assert.Equal("C9E5A1BD216DBE1317E230CEF48F38EE7F0E17AD64022144BCCEC4A1AA2879AB" + "E24B32BBBC4EF02ECBCB6576523AD893",
            Convert.ToHexString(derive.GetBytes(20)) + Convert.ToHexString(derive.GetBytes(28)));
        Assert.Equal("Eo4TfEKVMSxs5DQy1H7+BQ==", Convert.ToBase64String(new OpenSslCompatAES("secret", salt, "MD5", 1).Encrypt("hello openssl")));
    }
}
