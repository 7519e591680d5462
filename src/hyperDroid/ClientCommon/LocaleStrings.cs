using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// Texts shown to the user, read from Locales\i18n.&lt;culture&gt;.txt, one KEY=text a line.
    /// </summary>
    public static class LocaleStrings
    {
        private const string DEFAULT_LOCALE = "en-US";
        private static Dictionary<string, string> sLocalizedString = new Dictionary<string, string>();

        /// <summary>
        /// Loads en-US first and the current culture's file over it, so a key that a translation
        /// lacks still shows the English text.
        /// </summary>
        public static Dictionary<string, string> InitLocalization(string localesDir)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            LoadFile(Path.Combine(localesDir, "i18n." + DEFAULT_LOCALE + ".txt"), strings);
            string locale = CultureInfo.CurrentCulture.Name;
            if (locale != DEFAULT_LOCALE)
            {
                LoadFile(Path.Combine(localesDir, "i18n." + locale + ".txt"), strings);
            }
            sLocalizedString = strings;
            return strings;
        }

        private static void LoadFile(string path, Dictionary<string, string> strings)
        {
            if (!File.Exists(path))
            {
                Logger.Info("Locale file {0} not found", path);
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int index = line.IndexOf('=');
                if (line.StartsWith("#") || index <= 0)
                {
                    continue;
                }
                strings[line.Substring(0, index).Trim()] = line.Substring(index + 1);
            }
        }

        /// <summary>
        /// A missing key gives the key itself, so callers may pass text that is already localized.
        /// </summary>
        public static string GetLocalizedString(string key, bool logMissing = true)
        {
            string text;
            if (key != null && sLocalizedString.TryGetValue(key, out text))
            {
                return text;
            }
            if (logMissing)
            {
                Logger.Info("No localized string for {0}", key);
            }
            return key;
        }
    }
}
