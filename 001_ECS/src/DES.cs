/*
 * Encrypts text with DES into Base64 and decrypts it back, using the ASCII bytes of the given key
 * and IV with the provider's default mode and padding. Both methods need the same key and IV, and
 * each must give the 8 bytes DES takes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Security;
/// <summary>
/// 数据：明文data，秘钥key，偏移量iv
/// </summary>
public class  DES
{
    // DES加密
    public static string  DESEncrypt(string  data, string  key, string iv)
    {
        byte[] keys =Encoding.ASCII.GetBytes(key);

        byte[] ivs =Encoding.ASCII.GetBytes(iv);

        DESCryptoServiceProvider des =new  DESCryptoServiceProvider();

        int keySize = des .KeySize ;

        MemoryStream mStream =new  MemoryStream();

        CryptoStream cStream =new  CryptoStream( mStream, des .CreateEncryptor(keys, ivs), CryptoStreamMode.Write);

        StreamWriter streamWriter =new  StreamWriter(cStream );

        streamWriter.Write(data);

        streamWriter.Flush();

        // Flushing the writer first pushes its buffered characters into the cipher stream.
        // FlushFinalBlock then pads and emits the last block, and without it the output would be
        // cut short.
        cStream.FlushFinalBlock();

        streamWriter.Flush();

        //转base64，以文本格式存储
        return  Convert.ToBase64String(mStream.GetBuffer(), 0, (int)mStream.Length);

    }

    /// <summary>
    /// DES解密字符串
    /// </summary>
    public static string  DESDecrypt(string  data, string  key, string iv)
    {
         byte[] keys =Encoding.ASCII.GetBytes(key);

         byte[] ivs =Encoding.ASCII.GetBytes(iv);

         byte[] mi;
        try
        {
            // Input that is not valid Base64 makes the method return null instead of throwing.
            mi =Convert .FromBase64String( data);
        }
        catch
        {
            return null;
        }

         DESCryptoServiceProvider des =new  DESCryptoServiceProvider();

         MemoryStream mStream =new  MemoryStream( mi);

         CryptoStream cStream =new  CryptoStream( mStream, des .CreateDecryptor(keys, ivs), CryptoStreamMode.Read);

       StreamReader reader =new  StreamReader( cStream);

       return  reader.ReadToEnd();
    }
}
