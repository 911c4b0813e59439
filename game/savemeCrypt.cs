/*
 * Turns single strings into Base64 ciphertext and back with Rijndael and PKCS7 padding, using a
 * fixed IV built from k1 and a key that starts as k2 and can be replaced through SetKey. saveme
 * calls Encrypt and Decrypt once per row when saving or loading with encryption turned on.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class savemeCrypt : MonoBehaviour
{
    /// <summary>
    /// k1 is 16 ASCII bytes, matching Rijndael's default 128-bit block size as the IV. k2 is 32
    /// bytes, a valid 256-bit key.
    /// </summary>
    static string k1 = "1234567890123456";
    static string k2 = "12345678901234567890123456789012";

    static string savemeKey = k2;

    /// <summary>
    /// The key is used as ASCII bytes, so it must be 16, 24 or 32 bytes long; otherwise setting
    /// rijndael.Key throws on the next Encrypt or Decrypt.
    /// </summary>
    public static void SetKey(string key)
    {
        savemeKey = "";
        savemeKey = key;
    }

    public static string Encrypt(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return null;
        }

        Rijndael rijndael = Rijndael.Create();
        rijndael.Padding = PaddingMode.PKCS7;
        rijndael.IV = Encoding.ASCII.GetBytes(k1);
        rijndael.Key = Encoding.ASCII.GetBytes(savemeKey);

        // Text is taken as UTF-16 (Encoding.Unicode), and Decrypt must decode with the same
        // encoding.
        byte[] bytes = Encoding.Unicode.GetBytes(data);
        MemoryStream memoryStream = new MemoryStream();

        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write))
        {
            cryptoStream.Write(bytes, 0, bytes.Length);
            cryptoStream.FlushFinalBlock();
            cryptoStream.Close();
            byte[] encryptedBytes = memoryStream.ToArray();

            return Convert.ToBase64String(encryptedBytes);
        }
    }

    /// <summary>
    /// Returns null for null or empty input. Text that is not Base64 throws FormatException, and a
    /// wrong key usually throws during padding removal; LoadFile catches these, and WebDataToLocal
    /// does not.
    /// </summary>
    public static string Decrypt(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return null;
        }

        byte[] input = Convert.FromBase64String(data);

        if (input.Length < 8)
        {
            throw new ArgumentException("Invalid input data");
        }

        Rijndael rijndael = Rijndael.Create();
        rijndael.Padding = PaddingMode.PKCS7;
        rijndael.IV = Encoding.ASCII.GetBytes(k1);
        rijndael.Key = Encoding.ASCII.GetBytes(savemeKey);

        MemoryStream memoryStream = new MemoryStream();

        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write))
        {
            cryptoStream.Write(input, 0, input.Length);
            cryptoStream.FlushFinalBlock();
            cryptoStream.Close();

            byte[] decryptedBytes = memoryStream.ToArray();

            return Encoding.Unicode.GetString(decryptedBytes);
        }
    }
}
