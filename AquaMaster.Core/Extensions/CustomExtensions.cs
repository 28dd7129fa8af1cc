using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace AquaMaster.Core.Extensions
{
    /// <summary>
    /// Fonts and colours the app's styles read, and helpers on sequences.
    /// </summary>
    public static class CustomExtensions
    {
        public static readonly Font SmallRegularFontSize = Font.SystemFontOfSize(12);

        public static readonly Font MediumRegularFontSize = Font.SystemFontOfSize(16);

        public static readonly Font LargeRegularFontSize = Font.SystemFontOfSize(20);

        // ColorAABase: Base at AA percent opacity; GrayLL is gray at LL percent lightness.
        public static readonly Color Color50Gray40 = Color.FromRgba(0.4, 0.4, 0.4, 0.5);

        public static readonly Color Color10Gray80 = Color.FromRgba(0.8, 0.8, 0.8, 0.1);

        public static readonly Color Color75BlackHeader = Color.FromRgba(0, 0, 0, 0.75);

        public static readonly Color Color75BlackText = Color.FromRgba(0, 0, 0, 0.75);

        /// <summary>
        /// Every n-th element, starting with the first.
        /// </summary>
        public static IEnumerable<T> GetNth<T>(this IEnumerable<T> source, int n)
        {
            return source.Where((element, index) => index % n == 0);
        }
    }
}
