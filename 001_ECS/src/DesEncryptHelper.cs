/*
 * Encrypts and decrypts strings with DES in ECB mode with PKCS7 padding, producing and taking
 * Base64. The ASCII bytes of the key string serve as both key and IV, so the key must be 8
 * characters; ECB does not use the IV.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Security;

public class DesEncryptHelper
{
    public static string DesEncrypt(string str, string sKey)
    {

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Mode = CipherMode.ECB;
        des.Padding = PaddingMode.PKCS7;
        // Encoding.Default turns the text into bytes here and back again in DesDecrypt, so both
        // sides must run with the same default encoding for the text to round-trip.
        byte[] inputBytes = System.Text.Encoding.Default.GetBytes(str); // 字符串转成byte[]型数组
        des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
        des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(inputBytes, 0, inputBytes.Length);
        cs.FlushFinalBlock();
        return Convert.ToBase64String(ms.ToArray());
    }

    /// <summary>
    /// DES解密字符串
    /// </summary>pToDecrypt为要解密的字符串sKey为密钥，且必须为8位
    public static string DesDecrypt(string pToDecrypt, string sKey)
    {

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Mode = CipherMode.ECB;
        des.Padding = PaddingMode.PKCS7;
        byte[] inputBytes = Convert.FromBase64String(pToDecrypt);
        des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
        des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
        MemoryStream ms = new MemoryStream();
        // Decryption writes into a fresh stream and FlushFinalBlock strips the padding; invalid
        // Base64 throws here, unlike DES.DESDecrypt, which returns null.
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(inputBytes, 0, inputBytes.Length); // 输出必须为byte[]型,否则乱码
        cs.FlushFinalBlock();
        return System.Text.Encoding.Default.GetString(ms.ToArray());
    }

}
