using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace AquaMasterCommon
{
    /// <summary>
    /// A label whose text may hold a web or mail link: a tap opens the first link in the text.
    /// </summary>
    public class LinkLabel : Label
    {
        private static readonly Regex LinkPattern = new Regex(@"(https?://|www\.)[^\s]+|[\w.+-]+@[\w-]+(\.[\w-]+)+", RegexOptions.IgnoreCase);

        public LinkLabel()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OpenLink) });
        }

        private void OpenLink()
        {
            var match = string.IsNullOrEmpty(Text) ? null : LinkPattern.Match(Text);
            if (match == null || !match.Success)
                return;

            var link = match.Value.TrimEnd('.', ',', ';', ')');
            if (link.Contains("@") && !link.Contains("://"))
                link = "mailto:" + link;
            else if (link.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
                link = "http://" + link;

            Device.OpenUri(new Uri(link));
        }
    }
}
