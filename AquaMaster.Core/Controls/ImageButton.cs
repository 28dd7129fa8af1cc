using Xamarin.Forms;

namespace AquaMaster.Core.Controls
{
    /// <summary>
    /// A button with an image beside its text: Source is shown as the button's image, placed by
    /// Orientation with ImagePadding between image and text; ImageTintColor is the colour the
    /// platform tints the image with.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).ImageSource = (ImageSource)newValue);

        public static readonly BindableProperty ImageTintColorProperty =
            BindableProperty.Create(nameof(ImageTintColor), typeof(Color), typeof(ImageButton), Color.Default);

        public static readonly BindableProperty ImagePaddingProperty =
            BindableProperty.Create(nameof(ImagePadding), typeof(double), typeof(ImageButton), 0d,
                propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).UpdateContentLayout());

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(ImageOrientation), typeof(ImageButton), ImageOrientation.ImageToLeft,
                propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).UpdateContentLayout());

        public ImageButton()
        {
            UpdateContentLayout();
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Color ImageTintColor
        {
            get { return (Color)GetValue(ImageTintColorProperty); }
            set { SetValue(ImageTintColorProperty, value); }
        }

        public double ImagePadding
        {
            get { return (double)GetValue(ImagePaddingProperty); }
            set { SetValue(ImagePaddingProperty, value); }
        }

        public ImageOrientation Orientation
        {
            get { return (ImageOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// ImageToLeft and CenterVertical put the image left of the text, ImageCentered above it
        /// (centred when there is no text).
        /// </summary>
        private void UpdateContentLayout()
        {
            var position = Orientation == ImageOrientation.ImageCentered
                ? Button.ButtonContentLayout.ImagePosition.Top
                : Button.ButtonContentLayout.ImagePosition.Left;
            ContentLayout = new Button.ButtonContentLayout(position, ImagePadding);
        }
    }
}
