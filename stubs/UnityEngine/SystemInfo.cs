// Stands in for Unity's SystemInfo and SystemLanguage. The device id comes from the DEVICE_ID
// setting, else a fixed id derived from the machine's name.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese,
        English,
        French,
        German,
        Italian,
        Russian,
        Spanish,
        ChineseSimplified,
        ChineseTraditional
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("DEVICE_ID");
                if (!string.IsNullOrEmpty(id)) return id;
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }
}
