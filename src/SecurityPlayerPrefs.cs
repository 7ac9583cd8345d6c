/*
 * Wraps PlayerPrefs so every typed value is stored as text. Numbers become strings, and strings
 * are AES-encrypted and Base64-encoded; reads reverse this and fall back to the given default. The
 * key and IV are computed once and reused for every value, so a stored form decrypts on any run.
 * GetRawValue and SetRawValue read and write the stored form unchanged.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs with every value stored as an AES-encrypted Base64 string under its key.
/// </summary>
public static class SecurityPlayerPrefs
{
    /// <summary>
    /// SHA-256 gives 32 bytes, the size of an AES-256 key.
    /// </summary>
    static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("soldefen.security.playerprefs"));
    /// <summary>
    /// MD5 gives 16 bytes, the AES block size that an IV needs.
    /// </summary>
    static readonly byte[] iv = MD5.Create().ComputeHash(key);

    static string Encrypt(string value)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            // Aes.Create defaults to CBC with PKCS7 padding, so text of any length encrypts.
            return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }

    // Null when nothing is stored or the stored form does not decrypt.
    static string Decrypt(string raw)
    {
        // PlayerPrefs returns the empty default when nothing is stored under the key.
        if (raw.Length == 0)
            return null;
        try
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
            {
                byte[] bytes = Convert.FromBase64String(raw);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
        catch (Exception)
        {
            // Bad Base64 or bad padding lands here.
            return null;
        }
    }

    public static string GetRawValue(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static void SetRawValue(string key, string raw)
    {
        PlayerPrefs.SetString(key, raw);
    }

    public static void SetString(string key, string value)
    {
        // Null is stored as an encrypted empty string, so it reads back as "" rather than the
        // default.
        PlayerPrefs.SetString(key, Encrypt(value ?? string.Empty));
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return Decrypt(GetRawValue(key)) ?? defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        // A null default makes a missing or undecryptable value fail the parse and give
        // defaultValue.
        return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        // The "R" format round-trips, so the same float reads back.
        SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        float value;
        return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetLong(string key, long value)
    {
        SetString(key, value.ToString());
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
}
