using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;

namespace AquaMaster.Core.Services.Language
{
    /// <summary>
    /// Texts by id and language, loaded from an embedded resource of the form
    /// &lt;Translations&gt;&lt;Language Code="en"&gt;&lt;Text Id="Label.Ok"&gt;OK&lt;/Text&gt;...&lt;/Language&gt;&lt;/Translations&gt;.
    /// An id missing in the current language is looked up in English, then shown as it is.
    /// </summary>
    public abstract class TranslatorBase : ITranslator
    {
        private const string FallbackLanguage = "en";

        private readonly ILanguageService _languageService;
        private readonly Dictionary<string, Dictionary<string, string>> _texts =
            new Dictionary<string, Dictionary<string, string>>();

        protected TranslatorBase(ILanguageService languageService)
        {
            _languageService = languageService;
        }

        public string CurrentLang => _languageService.CurrentLanguage;

        /// <summary>
        /// Adds the texts of the resource; its languages become available in the language service.
        /// A missing resource adds nothing.
        /// </summary>
        protected void LoadData(string manifestResourceName, Assembly assembly)
        {
            using (var stream = assembly.GetManifestResourceStream(manifestResourceName))
            {
                if (stream == null)
                    return;

                foreach (var language in XElement.Load(stream).Elements("Language"))
                {
                    var code = (string)language.Attribute("Code");
                    if (string.IsNullOrEmpty(code))
                        continue;

                    Dictionary<string, string> texts;
                    if (!_texts.TryGetValue(code, out texts))
                        _texts[code] = texts = new Dictionary<string, string>();
                    foreach (var text in language.Elements("Text"))
                    {
                        var id = (string)text.Attribute("Id");
                        if (id != null)
                            texts[id] = text.Value;
                    }

                    if (!_languageService.AvailableLanguages.Contains(code))
                        _languageService.AvailableLanguages.Add(code);
                }
            }
        }

        public virtual string Translate(string identifier)
        {
            if (identifier == null)
                return null;

            string text;
            Dictionary<string, string> texts;
            if ((CurrentLang != null && _texts.TryGetValue(CurrentLang, out texts) && texts.TryGetValue(identifier, out text))
                || (_texts.TryGetValue(FallbackLanguage, out texts) && texts.TryGetValue(identifier, out text)))
                return text;

            return identifier;
        }
    }
}
