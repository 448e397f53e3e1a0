/*
 * Derives a 16-byte key and a 16-byte IV from a password, salt, hash name and iteration count
 * through the base class's GetBytes. Encrypt turns a value's text form into ciphertext bytes, and
 * Decrypt turns those bytes back into a string, both using RijndaelManaged defaults.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace OpenSslCompat {
public class OpenSslCompatAES : OpenSslCompatDeriveBytes{
    
    private byte[] mKey;
    private byte[] mIV;
    public OpenSslCompatAES(string password, byte[] salt, string hashName, int iterations) : base(new UTF8Encoding(false).GetBytes(password), salt, hashName, iterations) {
        // The first 32 derived bytes split into bytes 0–15 for the key and 16–31 for the IV; a
        // 16-byte key selects AES-128. Equal inputs always yield the same key and IV.
        byte[] aes128 = GetBytes(32);
        mKey = new byte[16];
        mIV = new byte[16];
        Array.Copy (aes128, 0, mKey, 0, 16);
        Array.Copy (aes128, 16, mIV, 0, 16);
    }
    
    public byte[] Encrypt(object text) {
        byte[] raw;
        using (RijndaelManaged rmCrypto = new RijndaelManaged()) {
            ICryptoTransform encryptor = rmCrypto.CreateEncryptor(mKey, mIV);
            using (MemoryStream msEncrypt = new MemoryStream()) {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write)) {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt)) {
                        // TextWriter.Write(object) writes the value's ToString() text.
                        swEncrypt.Write(text);
                    }
                    // Read only after the writer is disposed, because closing it closes the
                    // CryptoStream, which writes the final padded block; with default padding, 5
                    // bytes of text give 16 bytes of output.
                    raw = msEncrypt.ToArray();
                }
            }
        }
        return raw;
    }
    public string Decrypt(byte[] data) {
        using (RijndaelManaged rmCrypto = new RijndaelManaged()) {
            ICryptoTransform decryptor = rmCrypto.CreateDecryptor(mKey, mIV);
            using (MemoryStream msDecrypt = new MemoryStream(data)) {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read)) {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt)) {
                        // Expects output of Encrypt made with the same password, salt, hash name
                        // and iterations.
                        return srDecrypt.ReadToEnd();
                    }
                }
            }
        }
    }
}
}
