using System.Text;
using UnityEngine;

/// <summary>
/// Extensions method for localization
/// </summary>
public static class StringExtension
{
    /// <summary>
    /// Get localized string
    /// Args will format the string using string.Format method
    /// </summary>
    /// <param name="key"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static string Localize(this string key, params object[] args)
    {
        // A null key comes back as null. A missing key comes back unchanged, and args are still
        // applied to it.
        string result = key;
        if (key != null)
        {
            result = StringDatabase.Instance.GetString(key);
            if (args != null && args.Length > 0)
            {
                result = string.Format(result, args);
            }
        }

        return result;
    }
}
