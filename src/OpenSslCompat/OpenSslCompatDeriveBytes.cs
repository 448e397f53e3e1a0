using System;
using System.Security.Cryptography;

namespace OpenSslCompat {
/// <summary>
/// OpenSSL's EVP_BytesToKey: D_1 = H^n(password || salt), D_i = H^n(D_(i-1) || password || salt),
/// and the key material is D_1 || D_2 || ... Successive GetBytes calls continue that stream.
/// </summary>
public class OpenSslCompatDeriveBytes {
	private byte[] mPassword;
	private byte[] mSalt;
	private HashAlgorithmName mHash;
	private int mIterations;
	private byte[] mBlock = new byte[0];
	private int mPos = 0;

	// hashName is a HashAlgorithmName such as "MD5"; iterations is n, the hashes per block.
	public OpenSslCompatDeriveBytes(byte[] password, byte[] salt, string hashName, int iterations) {
		mPassword = password;
		mSalt = salt;
		mHash = new HashAlgorithmName(hashName);
		mIterations = iterations;
	}

	public byte[] GetBytes(int cb) {
		byte[] result = new byte[cb];
		int n = 0;
		while (n < cb) {
			if (mPos >= mBlock.Length) {
				NextBlock();
			}
			int c = Math.Min(cb - n, mBlock.Length - mPos);
			Array.Copy(mBlock, mPos, result, n, c);
			n += c;
			mPos += c;
		}
		return result;
	}

	private void NextBlock() {
		// The first block hashes password || salt, as mBlock starts empty.
		byte[] data = new byte[mBlock.Length + mPassword.Length + mSalt.Length];
		Array.Copy(mBlock, 0, data, 0, mBlock.Length);
		Array.Copy(mPassword, 0, data, mBlock.Length, mPassword.Length);
		Array.Copy(mSalt, 0, data, mBlock.Length + mPassword.Length, mSalt.Length);
		for (int i = 0; i < mIterations; ++i) {
			data = CryptographicOperations.HashData(mHash, data);
		}
		mBlock = data;
		mPos = 0;
	}
}
}
