using System.Collections.Generic;

namespace AquaMaster.Core.Services.Language
{
    public interface ILanguageService
    {
        /// <summary>
        /// Codes of the languages the loaded translations hold, e.g. "en".
        /// </summary>
        IList<string> AvailableLanguages { get; }

        /// <summary>
        /// Code of the language texts are shown in; kept in Settings.Language.
        /// </summary>
        string CurrentLanguage { get; set; }
    }
}
