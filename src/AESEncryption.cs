/*
 * Encrypts and decrypts strings with AES, deriving both the key and the IV from the two strings
 * passed to the constructor. Each one becomes a 16-byte value by taking the MD5 digest of its
 * UTF-8 bytes, which gives AES-128 with RijndaelManaged's default CBC mode and PKCS7 padding.
 * AESEncrypt streams the text through an encrypting CryptoStream and returns Base64. AESDecrypt
 * undoes each of those steps, so a string only round-trips when both sides use the same Key and IV
 * pair.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

// AES加密解密算法C#版，该算法是标准的AES加密算法， 可以和其他语言AES加密算法交互

public class AESEncryption
{
    private string AESKey;
    private string AESIV;
    /// <summary>
    /// Both methods share this instance and rehash Key and IV on every call.
    /// </summary>
    private MD5CryptoServiceProvider MD5;
    /// <summary>
    /// 构造函数 	 
    /// </summary>
    /// <param name="Key"></param>
    /// <param name="IV"></param>
    public AESEncryption(string Key, string IV)
    {
        AESKey = Key;
        AESIV = IV;
        MD5 = new MD5CryptoServiceProvider();
    }

    /// <summary>
    /// AES加密函数（字符串）
    /// </summary>
    /// <param name="PlainData"></param>
    /// <returns></returns>
    public string AESEncrypt(string PlainData)
    {
        string _Result = null;
        using (RijndaelManaged _AESObj = new RijndaelManaged())
        { 
            _AESObj.Key = MD5.ComputeHash(Encoding.UTF8.GetBytes(AESKey));
            _AESObj.IV = MD5.ComputeHash(Encoding.UTF8.GetBytes(AESIV));
            ICryptoTransform encryptor = _AESObj.CreateEncryptor(_AESObj.Key, _AESObj.IV);
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(PlainData);
                    }
                    // This is read only after the writer's using block ends. Disposing the writer
                    // closes the CryptoStream, which writes the final padded block, so reading any
                    // earlier would miss that block.
                    _Result = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }
        return _Result;
    }

    /// <summary>
    /// AES解密函数（字符串）
    /// </summary>
    /// <param name="CipherData"></param>
    /// <returns></returns>
    public string AESDecrypt(string CipherData)
    {
        string _Result = null;
        using (RijndaelManaged _AESObj = new RijndaelManaged())
        {
            _AESObj.Key = MD5.ComputeHash(Encoding.UTF8.GetBytes(AESKey));
            _AESObj.IV = MD5.ComputeHash(Encoding.UTF8.GetBytes(AESIV));
            ICryptoTransform decryptor = _AESObj.CreateDecryptor(_AESObj.Key, _AESObj.IV);
            // Input that is not valid Base64 throws here, before any decryption starts.
            using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(CipherData)))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        _Result = srDecrypt.ReadToEnd();
                    }
                }
            }
        }
        return _Result;
    }
}
