/*
 * Translates text identifiers, giving the connected device's own definition first say. The
 * constructor loads the app's embedded translations resource into the base translator. Translate
 * asks the current device's definition for a translation in the current language, and falls back
 * to the base translation when there is no device or the definition returns null.
 */
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.Language;
using System.Reflection;
using AquaMaster.Core.Extensions;

namespace AquaMaster.App.Services.Language
{
    public class Translator : TranslatorBase
    {
        private readonly ICurrentDevice _currentDevice;

        protected internal const string TranslationsResource = "AquaMaster.App.Resources.Translations.xml";

        public Translator(ILanguageService languageService, ICurrentDevice currentDevice) : base(languageService)  
        {
            LoadData(TranslationsResource, typeof(Translator).GetTypeInfo().Assembly);

            _currentDevice = currentDevice;
        }

        public override string Translate(string identifier)
        {
            if (_currentDevice.AmDevice != null)
            {
                string ddfTranslation = _currentDevice.AmDevice.DeviceDef.GetTranslationFromDdf(CurrentLang, identifier);

                if (ddfTranslation != null)
                    return ddfTranslation;
            }

            return base.Translate(identifier);
        }
    }
}
