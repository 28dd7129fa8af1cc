// Stands in for Mono.Android's Android.Net.Uri: file:// and content:// addresses of local files.
using System;
using System.Linq;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _uri;

        private Uri(string uri)
        {
            _uri = uri;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            var segments = file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString);
            return new Uri("file://" + string.Join("/", segments));
        }

        /// <summary>"file", "content"...; null for a relative address.</summary>
        public string Scheme
        {
            get
            {
                var colon = _uri.IndexOf(':');
                // An address with no '/' after the colon, such as "mailto:x", has no scheme in
                // this stub, unlike Android, which returns "mailto".
                return colon > 0 && _uri.IndexOf('/') > colon ? _uri.Substring(0, colon) : null;
            }
        }

        /// <summary>The decoded path: for "file:///a/b.xml" it is "/a/b.xml".</summary>
        public string Path
        {
            get
            {
                var rest = Scheme == null ? _uri : _uri.Substring(Scheme.Length + 1);
                if (rest.StartsWith("//"))
                {
                    var slash = rest.IndexOf('/', 2);
                    rest = slash < 0 ? string.Empty : rest.Substring(slash);
                }
                var query = rest.IndexOfAny(new[] { '?', '#' });
                if (query >= 0)
                    rest = rest.Substring(0, query);
                return System.Uri.UnescapeDataString(rest);
            }
        }

        public override string ToString()
        {
            return _uri;
        }
    }
}
