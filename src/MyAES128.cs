/*
 * Encrypts text with AES and returns the result as lowercase hex, and decrypts such hex back to
 * text. Both methods use the UTF-8 bytes of the key string directly as the AES key, in ECB mode
 * with PKCS7 padding, so Decrypt only reverses Encrypt when both get the same key string.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System;

class MyAES128
{
    public MyAES128()
    {
    }

    public static string Encrypt(string s, string key)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // RijndaelManaged throws CryptographicException unless this comes to 16, 24 or 32 bytes.
        byte[] Key = Encoding.UTF8.GetBytes(key);
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(s);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        rDel.Key = Key;
        ICryptoTransform cTransform = rDel.CreateEncryptor();
        // PKCS7 pads the input up to whole 16-byte blocks, so a 5-byte input gives 16 bytes of
        // output.
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        foreach (byte b in resultArray)
        {
            // Each byte becomes two hex digits, so 16 bytes give 32 characters.
            stringBuilder.AppendFormat("{0:x2}", b);
        }

        return stringBuilder.ToString();

    }

    public static string Decrypt(string s, string key)
    {
        byte[] Key = Encoding.UTF8.GetBytes(key);
        byte[] toDecryptArray = HexToByte(s);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        rDel.Key = Key;
        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

        return Encoding.UTF8.GetString(resultArray);
        
    }

    private static byte[] HexToByte(string msg)
    {
        // Spaces are removed before the hex digits are paired up.
        msg = msg.Replace(" ", string.Empty);
        byte[] buffer = new byte[msg.Length / 2];
        for (int i = 0; i < msg.Length; i += 2)
        {
            try
            {
                // With an odd digit count, Substring throws on the last lone digit; the exception
                // is logged and that digit dropped. Other exceptions, such as the FormatException
                // for non-hex characters, are not caught.
                buffer[i / 2] = Convert.ToByte(msg.Substring(i, 2), 16);
            }
            catch (System.ArgumentOutOfRangeException e) { Console.WriteLine(e.ToString()); }
        }
        return buffer;
    }

}
