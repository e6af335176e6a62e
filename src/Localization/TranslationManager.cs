using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace LanvoRo.Localization
{
    /// <summary>
    /// Texts from the shared language file, a flat JSON object of key to text, read once.
    /// </summary>
    public static class TranslationManager
    {
        private static string _loadedPath;
        private static Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static string Translate(string key, string fallback)
        {
            var path = AppConfig.Instance.Paths.LanguageFilePath;
            if (_loadedPath != path)
            {
                _texts = Load(path);
                _loadedPath = path;
            }

            return _texts.TryGetValue(key, out var text) ? text : fallback;
        }

        private static Dictionary<string, string> Load(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                           ?? new Dictionary<string, string>();
                }
            }
            catch
            {
                // An unreadable language file leaves every text at its fallback.
            }

            return new Dictionary<string, string>();
        }
    }
}
