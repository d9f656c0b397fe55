// Stand-in for the Fenlalio translator: sentences from the JSON file of the app setting
// TranslatorSentencesFile ({ "language": { "key": "sentence" } }).
namespace Fenlalio.Translator.Services.Contracts.Core
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Text.Json;

    /// <summary>
    /// Translated sentences by key and language.
    /// </summary>
    public static class TranslatorManager
    {
        /// <summary>
        /// Null when there is none.
        /// </summary>
        public static string GetSpecificSentenceValue(string key, string language)
        {
            var file = Path.Combine(AppContext.BaseDirectory, ConfigurationManager.AppSettings["TranslatorSentencesFile"]);
            var sentences = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
            return sentences.TryGetValue(language, out var byKey) && byKey.TryGetValue(key, out var sentence) ? sentence : null;
        }
    }
}
