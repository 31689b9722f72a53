/*
 * Keeps strings, bools and JsonUtility objects in Unity's PlayerPrefs, encrypted with AES. The
 * Save methods turn values into text for SaveEncrypted, which encrypts under a fresh IV and stores
 * the IV plus the cipher text as Base64. The Load methods go through LoadEncrypted, which splits
 * the IV back off and decrypts. An absent key gives null, so callers can fall back to a default.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace HyperCasual
{
    public static class IOUtility
    {
        /// <summary>
        /// Values kept in UnityEngine.PlayerPrefs as AES-encrypted strings (a random IV ahead of the
        /// cipher text, in Base64). Objects are stored as JsonUtility JSON.
        /// </summary>
        public static class PlayerPrefs
        {
            /// <summary>
            /// The key is the 32-byte SHA-256 hash of a fixed string, so AES-256 is used, and it is
            /// the same on every run, so saved values can be read back later.
            /// </summary>
            private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("HyperCasual.IOUtility.PlayerPrefs"));

            //--------------------------------
            //オブジェクト
            //--------------------------------
            /// <summary>
            /// Null when the key is absent.
            /// </summary>
            public static T LoadEncryptedObject<T>(string key) where T : class
            {
                var json = LoadEncrypted(key);
                // An absent key returns null here, so JsonUtility is never handed a null string.
                return json == null ? null : JsonUtility.FromJson<T>(json);
            }

            public static void SaveEncryptedObject(string key, object value)
            {
                SaveEncrypted(key, JsonUtility.ToJson(value));
            }

            //--------------------------------
            //bool
            //--------------------------------
            public static bool LoadEncryptedBool(string key, bool defaultValue)
            {
                var text = LoadEncrypted(key);
                // bool.Parse reads the "True" or "False" that SaveEncryptedBool writes; text in
                // any other form throws FormatException.
                return text == null ? defaultValue : bool.Parse(text);
            }

            public static void SaveEncryptedBool(string key, bool value)
            {
                SaveEncrypted(key, value.ToString());
            }

            //--------------------------------
            //削除
            //--------------------------------
            public static void DeleteEncryptedKey(string key)
            {
                // Once the entry is gone, the loads return null or the default.
                UnityEngine.PlayerPrefs.DeleteKey(key);
                UnityEngine.PlayerPrefs.Save();
            }

            //--------------------------------
            //暗号化
            //--------------------------------
            private static void SaveEncrypted(string key, string text)
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = Key;
                    // A new IV on each save makes the same value encrypt differently every time,
                    // so the IV has to be stored with the data.
                    aes.GenerateIV();
                    var plain = Encoding.UTF8.GetBytes(text);
                    var cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                    // For the text "hi", 2 bytes pad to 16 bytes of cipher text, and with the
                    // 16-byte IV that makes 32 bytes, which is 44 Base64 characters.
                    var data = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(data, 0);
                    cipher.CopyTo(data, aes.IV.Length);
                    UnityEngine.PlayerPrefs.SetString(key, Convert.ToBase64String(data));
                }
                // This writes PlayerPrefs to disk at once, so the value survives a crash.
                UnityEngine.PlayerPrefs.Save();
            }

            private static string LoadEncrypted(string key)
            {
                if (!UnityEngine.PlayerPrefs.HasKey(key))
                {
                    return null;
                }
                var data = Convert.FromBase64String(UnityEngine.PlayerPrefs.GetString(key));
                using (var aes = Aes.Create())
                {
                    aes.Key = Key;
                    // BlockSize is 128 bits, so 16 bytes are read, the same length that
                    // SaveEncrypted wrote in front.
                    var iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    // Only the bytes after the IV are decrypted.
                    var plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
