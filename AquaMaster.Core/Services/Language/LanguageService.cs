/*
 * The current language is kept in Settings.Language; AvailableLanguages starts empty, and
 * translators fill it as they load texts.
 */
using System.Collections.Generic;

namespace AquaMaster.Core.Services.Language
{
    public class LanguageService : ILanguageService
    {
        public IList<string> AvailableLanguages { get; } = new List<string>();

        public string CurrentLanguage
        {
            get { return Settings.Language; }
            set { Settings.Language = value; }
        }
    }
}
