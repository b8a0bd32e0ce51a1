using System;
using System.Security.Cryptography;
using System.Text;

namespace LanmeLor.Memory
{
    public static class EngineTools
    {
        /// <summary>
        /// DES with the key string's first 8 characters as key and IV; the cipher text is Base64,
        /// so an encrypted line stays one line.
        /// </summary>
        public static string EncryptDES(string text, string key)
        {
            using (DES des = Create(key))
            {
                byte[] data = text.ToUTF8Bytes();
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string DecryptDES(string text, string key)
        {
            using (DES des = Create(key))
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        static DES Create(string key)
        {
            DES des = DES.Create();
            des.Key = key.Get8Char().ToUTF8Bytes();
            des.IV = des.Key;
            return des;
        }
    }
}
