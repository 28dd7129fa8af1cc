// Stands in for Mono.Android's Android.Text (Html.FromHtml, ISpanned) and Android.Text.Method (IKeyListener).
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    /// <summary>Text that carries styles; here the styles are dropped and the readable text is kept.</summary>
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public static class Html
    {
        /// <summary>Turns HTML into its displayed text: line breaks for br and block ends, tags removed, entities decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? string.Empty, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</(p|div|h[1-6]|li)\s*>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            return new SpannedText(WebUtility.HtmlDecode(text).Trim());
        }

        private sealed class SpannedText : Java.Lang.Object, ISpanned
        {
            private readonly string _text;

            public SpannedText(string text)
            {
                _text = text;
            }

            public int Length()
            {
                return _text.Length;
            }

            public char CharAt(int index)
            {
                return _text[index];
            }

            public override string ToString()
            {
                return _text;
            }
        }
    }
}

namespace Android.Text.Method
{
    /// <summary>Turns key presses into edits of a text view; a view without one cannot be typed into.</summary>
    public interface IKeyListener
    {
    }
}
