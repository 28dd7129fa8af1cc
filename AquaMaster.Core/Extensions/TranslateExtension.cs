/*
 * XAML markup extension that turns its key into text through the string Translate extension, which
 * resolves ITranslator from the MvvmCross container on each call; ContentProperty lets the key be
 * written positionally.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.Core.Extensions
{
    /// <summary>
    /// XAML markup for a translated text: {extensions:Translate Label.Key}.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return Text.Translate();
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
