/*
 * Encoding of the saved donation licence file: Base64 text of a random 16-byte IV followed by
 * the AES-256-CBC (PKCS7) ciphertext of the UTF-8 text. The key is derived with PBKDF2
 * (Rfc2898DeriveBytes, SHA-256, 10000 rounds) from the passphrase and salt below, so a file
 * written by one installation reads in another.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LicenseManagerForRvt.Helpers;

public static class EncryptHelper
{
    private const string Passphrase = "LanvoRo.DonateLicense.v1";
    private const string Salt = "LanvoRo-Donate-Salt";
    private const int Iterations = 10000;
    private const int IvLength = 16;

    private static byte[] _key;

    private static byte[] Key => _key ??= DeriveKey();

    private static byte[] DeriveKey()
    {
        using var kdf = new Rfc2898DeriveBytes(Passphrase, Encoding.UTF8.GetBytes(Salt), Iterations, HashAlgorithmName.SHA256);
        return kdf.GetBytes(32);
    }

    /// <summary>
    /// The text encrypted, as Base64 (IV first).
    /// </summary>
    public static string EncryptString(string text)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        aes.GenerateIV();
        using var encryptor = aes.CreateEncryptor();
        var plain = Encoding.UTF8.GetBytes(text);
        var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);

        var result = new byte[IvLength + cipher.Length];
        Buffer.BlockCopy(aes.IV, 0, result, 0, IvLength);
        Buffer.BlockCopy(cipher, 0, result, IvLength, cipher.Length);
        return Convert.ToBase64String(result);
    }

    /// <summary>
    /// Reads a file written from EncryptString and returns the original text. Throws when the file
    /// is missing or is not such a file.
    /// </summary>
    public static string DecryptFileToString(string path)
    {
        var data = Convert.FromBase64String(File.ReadAllText(path).Trim());
        if (data.Length <= IvLength) throw new CryptographicException("The license file is too short.");

        var iv = new byte[IvLength];
        Buffer.BlockCopy(data, 0, iv, 0, IvLength);

        using var aes = Aes.Create();
        aes.Key = Key;
        aes.IV = iv;
        using var decryptor = aes.CreateDecryptor();
        var plain = decryptor.TransformFinalBlock(data, IvLength, data.Length - IvLength);
        return Encoding.UTF8.GetString(plain);
    }
}
