using AquaMaster.Core.Services.Language;
using MvvmCross.Platform;

namespace AquaMaster.Core.Extensions
{
    public static class StringTranslationExtensions
    {
        /// <summary>
        /// The text for this key in the current language, from the app's translator.
        /// </summary>
        public static string Translate(this string key)
        {
            return Mvx.Resolve<ITranslator>().Translate(key);
        }
    }
}
