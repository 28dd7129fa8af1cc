// Stands in for Mono.Android's Android.Graphics (Color, Typeface): values only, nothing is drawn.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public byte A { get; }

        public static Color White => new Color(255, 255, 255);
    }

    /// <summary>A font loaded from the app's assets.</summary>
    public class Typeface : Java.Lang.Object
    {
        private Typeface(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>Throws Java.Lang.RuntimeException when the asset is missing, as Android does.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            if (!mgr.Exists(path))
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            return new Typeface(path);
        }
    }
}
