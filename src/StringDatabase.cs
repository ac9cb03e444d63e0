/*
 * Reads a tab-separated table of translations on Awake into a dictionary from key to language to
 * text, and looks strings up in the language saved in PlayerPrefs. Awake also sets the static
 * Instance for the first copy. If no language has been saved yet, it picks one from the device's
 * system language and falls back to english. GetString returns the key itself when the key or its
 * translation is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Chezz;

/// <summary>
/// Database containing all localized strings
/// </summary>
public class StringDatabase : MonoBehaviour
{
    /// <summary>
    /// Singleton
    /// </summary>
    public static StringDatabase Instance;

    /// <summary>
    /// String database text file
    /// tab separated file containing all the translations
    /// </summary>
    [SerializeField]
    private TextAsset _stringsFile;

    /// <summary>
    /// String database
    /// </summary>
    Dictionary<string, Dictionary<Language, string>> _strings;

    private void Awake()
    {
        //// Singleton
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        //// Create string database
        _strings = new Dictionary<string, Dictionary<Language, string>>();
        if (_stringsFile != null)
        {
            // RemoveEmptyEntries drops blank lines.
            string[] lines = _stringsFile.text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // Starts at 1 because the first line is a header row and is never read as a key.
            for (int i = 1; i < lines.Length; ++i)
            {
                // Column 0 is the key, and column n+1 holds the translation for the Language whose
                // integer value is n; for example, value 2 reads values[3].
                string[] values = lines[i].Split('\t');

                string key = values[0];
                // A repeated key is logged and its later row is ignored, so the first row with
                // that key wins.
                if (_strings.ContainsKey(key))
                {
                    Debug.LogError("String database key already exists: " + key);
                    continue;
                }
                else
                {
                    Dictionary<Language, string> translations = new Dictionary<Language, string>();
                    _strings.Add(key, translations);

                    // Each row needs a column for every Language value; otherwise the indexing
                    // below throws.
                    foreach (Language language in Enum.GetValues(typeof(Language)))
                    {
                        string translation = values[((int)language) + 1];
                        // The two characters backslash and n in the file become a real line break.
                        translations.Add(language, translation.Replace("\\n", "\n"));
                    }
                }
            }
        }

        // Runs only when no language has been saved, so a saved choice is never overridden here.
        if (!PlayerPrefs.HasKey(Constants.kLanguageKey))
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    SetLanguage(Language.french);
                    break;

                case SystemLanguage.Italian:
                    SetLanguage(Language.italian);
                    break;

                case SystemLanguage.Spanish:
                    SetLanguage(Language.spanish);
                    break;

                case SystemLanguage.German:
                    SetLanguage(Language.german);
                    break;

                case SystemLanguage.Russian:
                    SetLanguage(Language.russian);
                    break;

                case SystemLanguage.ChineseTraditional:
                    SetLanguage(Language.chineseTraditional);
                    break;

                // Generic Chinese uses the simplified table.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    SetLanguage(Language.chineseSimplified);
                    break;

                default:
                    SetLanguage(Language.english);
                    break;
            }
        }
    }

    /// <summary>
    /// Get a localized string from a key
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetString(string key)
    {
        Language currentLanguage = GetLanguage();
        if (_strings.ContainsKey(key) && _strings[key].ContainsKey(currentLanguage))
        {
            return _strings[key][currentLanguage];
        }

        return key;
    }

    public Language GetLanguage()
    {
        return (Language)PlayerPrefs.GetInt(Constants.kLanguageKey, (int)Language.english);
    }

    public void SetLanguage(Language language)
    {
        // GetString uses the new language on its next call; text that was already localized is not
        // redone here.
        PlayerPrefs.SetInt(Constants.kLanguageKey, (int)language);
    }
}
