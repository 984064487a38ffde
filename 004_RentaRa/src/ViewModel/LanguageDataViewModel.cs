/*
 * Loads each language file once into a static cache that every instance shares, keyed by the
 * trimmed language code without regard to case. Each lookup reads PosHandler.SystemLanguage again,
 * so a change of language applies from the next lookup. An empty code, a missing file or
 * unreadable JSON caches an empty dictionary. From then on, every lookup for that code returns the
 * caller's text, and the file is not read again while the program runs.
 */
using Newtonsoft.Json;
using RentaRa.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace RentaRa.ViewModel.ViewModel
{
    /// <summary>
    /// The texts of the screens in the language of the POS (PosSettings.SystemLanguage): read by key from the
    /// language file the program ships (Languages\&lt;code&gt;.json, key to text); a key the file does not hold gives the text the caller passes.
    /// </summary>
    public class LanguageDataViewModel
    {
        #region Private Fields

        /// <summary>
        /// Only the outer map ignores case; the inner maps built from JSON use the default
        /// comparer, so text keys must match case exactly.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _languages = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static readonly object _lock = new object();

        #endregion Private Fields

        #region Public Methods

        public string GetLangDictValue(string key, string defaultValue)
        {
            var texts = GetTexts(PosHandler.SystemLanguage);
            // A null key, a key the file lacks, or an empty text in the file all give
            // defaultValue.
            return key != null && texts.TryGetValue(key, out string text) && !string.IsNullOrEmpty(text) ? text : defaultValue;
        }

        public string GetLangDictValueWithParameters(string key, string defaultValue, params object[] parameters)
        {
            string text = GetLangDictValue(key, defaultValue);
            try
            {
                // Fills {0}, {1} and so on from the parameters, so "Paid {0}" with 5 gives "Paid
                // 5". A text with broken braces throws FormatException, which is logged, and the
                // unformatted text is returned.
                return string.Format(text, parameters);
            }
            catch (FormatException ex)
            {
                AppLog.Error("LanguageDataViewModel", "GetLangDictValueWithParameters", key + ": " + ex.Message, "");
                return text;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private static Dictionary<string, string> GetTexts(string languageCode)
        {
            languageCode = languageCode?.Trim() ?? string.Empty;
            // The lock stops two threads from loading the same file and writing the cache at the
            // same time.
            lock (_lock)
            {
                if (!_languages.TryGetValue(languageCode, out var texts))
                {
                    texts = new Dictionary<string, string>();
                    try
                    {
                        string path = Path.Combine(ApplicationVariables.ApplicationPath, "Languages", languageCode + ".json");
                        if (languageCode.Length > 0 && File.Exists(path))
                        {
                            texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? texts;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.Error("LanguageDataViewModel", "GetTexts", ex.ToString(), "");
                    }

                    // The result is cached even when it is empty after a failure, so the failure
                    // is logged only once per code.
                    _languages[languageCode] = texts;
                }

                return texts;
            }
        }

        #endregion Private Methods
    }
}
