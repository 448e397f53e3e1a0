using System;
using System.Text;
using System.Security.Cryptography;
using OpenSslCompat;

/// <summary>
/// Session encryption. Each login makes a random session password; the server gets it RSA-encrypted
/// with its public key, and later values are AES-encrypted with it in OpenSSL's format.
/// </summary>
public class Cryptor {
	// The game server's RSA public key (its private key stays with the server).
	private const string SERVER_PUBLIC_KEY =
		"-----BEGIN PUBLIC KEY-----\n" +
		"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAzRlSVBsv4IJVMkAEGwaL\n" +
		"MfqUAEgzK0Mncwy6I2HuXOUUpL0Gg3wqKTc7UU1FTs8ao8auO+RVBBFey52fzpyx\n" +
		"OybIVQ/GBhKYn9FjQxuOn5dHpU1Gy98/iMbdiR6HdwxcANtsDUJ1mprT0TRm2Keh\n" +
		"IAEq9SxqMC62aP7r2xkgqY6r0dFejsR9/ubkPevuMNfwLbu3HZ81V3bLLK+Fe5fu\n" +
		"kBoj2qc7mvJf2/uwO8wGLy4sIxTpBoYctCU9AlqekZOS7ESbE62uNBpGaSQnvrbK\n" +
		"UR3eWOsOAYVK9BtJzEWdS/1bCtkqkKmmRLTr9g8QWPKBY3mfKoR1mPV7pZ1vLUc5\n" +
		"mwIDAQAB\n" +
		"-----END PUBLIC KEY-----";

	private string mPassword;

	public Cryptor() {
		ResetPassword();
	}

	// A new random session password: 32 hex digits.
	public void ResetPassword() {
		mPassword = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
	}

	/// <summary>
	/// The password, followed by ",<utcnow>" when the server time is given (non-zero), RSA-encrypted
	/// (PKCS#1 v1.5) with the server's public key, as base64.
	/// </summary>
	public string GetSessionPasswordEncryptedByRSA(long utcnow) {
		string text = utcnow != 0 ? mPassword + "," + utcnow : mPassword;
		using (RSA rsa = RSA.Create()) {
			rsa.ImportFromPem(SERVER_PUBLIC_KEY);
			return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), RSAEncryptionPadding.Pkcs1));
		}
	}

	/// <summary>
	/// AES-128-CBC with the session password, as `openssl enc -aes-128-cbc -md md5` does:
	/// base64 of "Salted__" + 8 random salt bytes + cipher text.
	/// </summary>
	public string Encrypt(string text) {
		byte[] salt = RandomNumberGenerator.GetBytes(8);
		byte[] raw = new OpenSslCompatAES(mPassword, salt, "MD5", 1).Encrypt(text);
		byte[] head = Encoding.ASCII.GetBytes("Salted__");
		byte[] all = new byte[head.Length + salt.Length + raw.Length];
		head.CopyTo(all, 0);
		salt.CopyTo(all, head.Length);
		raw.CopyTo(all, head.Length + salt.Length);
		return Convert.ToBase64String(all);
	}
}
