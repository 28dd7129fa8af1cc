/*
 * Shows a bound View as this view's Content: the bindable property's change callback copies each
 * new value into Content.
 */
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Controls
{
    /// <summary>
    /// A ContentView whose content can be bound: setting BindableContent shows that view.
    /// </summary>
    public class BindableContentView : ContentView
    {
        /// <summary>
        /// Xamarin.Forms calls the callback only when the stored value actually changes, so setting
        /// the same view again does not reassign Content; binding null clears it.
        /// </summary>
        public static readonly BindableProperty BindableContentProperty = BindableProperty.Create(
            propertyName: "BindableContent",
            returnType: typeof(View),
            declaringType: typeof(BindableContentView),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((BindableContentView)bindable).Content = (View)newValue;
            });

        public View BindableContent
        {
            get { return (View)GetValue(BindableContentProperty); }
            set { SetValue(BindableContentProperty, value); }
        }
    }
}
