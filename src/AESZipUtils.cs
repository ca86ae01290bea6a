/*
 * Provides fixed-key AES encryption of byte arrays and GZip compression of strings. Encrypt and
 * Decrypt use the class's constant Base64 key in ECB mode with PKCS7 padding. Decrypt reverses
 * Encrypt's Base64 output back to the original bytes. The compression helpers convert between a
 * UTF-8 string and GZip bytes and are independent of the cipher, so callers chain the two
 * themselves.
 */
using System;
using System.IO;  
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using CI.QuickLZ;

internal class AESZipUtils
{
    //加密所使用的Key
    private static string Key = "d2sgfzqQVWpCE4zVY6cPpmvgO4OAfrBUfAeKG2i4byw=";
     
    /// <summary>
    /// 加密
    /// </summary>
    /// <param name="toEncryptArray"></param>
    /// <returns></returns>
    public static string Encrypt(byte[] toEncryptArray)
    {
        byte[] keyArray = Convert.FromBase64String(Key);  
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        // ECB takes no IV, so none is set. Decrypt must use the same mode and padding to read this
        // output.
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateEncryptor();
        // The whole input is processed in one call. PKCS7 always pads up to the next multiple of
        // 16 bytes, so 20 input bytes become 32, and exactly 16 bytes also become 32.
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    /// <summary>
    /// 解密
    /// </summary>
    /// <param name="toDecrypt"></param>
    /// <returns></returns>
    public static byte[] Decrypt(string toDecrypt)
    {
        byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
        byte[] keyArray = Convert.FromBase64String(Key);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return resultArray;
    }




    public static byte[] CompressStringToByte(string str)
    {
        byte[] mSourceBuffer = System.Text.Encoding.UTF8.GetBytes(str);

        var mOutputStream = new MemoryStream();
        var compressionStream = new Unity.IO.Compression.GZipStream(mOutputStream, Unity.IO.Compression.CompressionMode.Compress, true);
        compressionStream.Write(mSourceBuffer, 0, mSourceBuffer.Length);
        // Closing writes the GZip trailer. The true passed above leaves mOutputStream open, so
        // ToArray still works afterwards.
        compressionStream.Close();

        return mOutputStream.ToArray();

    }

    public static string DecompressByteToString(byte[] buffer)
    {
        var mStreamBytes = new MemoryStream();
        var decompressionStream = new Unity.IO.Compression.GZipStream(new MemoryStream(buffer), Unity.IO.Compression.CompressionMode.Decompress, true);
        int bytesRead = 0;
        byte[] readBuffer = new byte[1024];
        // Copies 1024 bytes at a time until Read returns 0; for example, 2500 bytes arrive as
        // 1024, 1024 and 452.
        while ((bytesRead = decompressionStream.Read(readBuffer, 0, readBuffer.Length)) != 0)
        {
            mStreamBytes.Write(readBuffer, 0, bytesRead);
        }
        return System.Text.Encoding.UTF8.GetString(mStreamBytes.ToArray());

    }
}
