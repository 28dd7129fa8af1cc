/*
 * Cuts an Entry's text down to MaxLength whenever it grows longer.
 */
using Xamarin.Forms;

namespace AquaMaster.App.Behaviors
{
    public class MaxLengthBehavior : Behavior<Entry>
    {
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }

        /// <summary>
        /// The default is 0. With it, any non-empty text is cut to an empty string.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create("MaxLength", typeof(int), typeof(MaxLengthBehavior), 0);

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += bindable_TextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
        /// <summary>
        /// Setting Text raises TextChanged again, but the new text is within the limit, so the
        /// handler does not recurse further.
        /// </summary>
        private void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = ((Entry)sender);
            if (!string.IsNullOrEmpty(e.NewTextValue) && e.NewTextValue.Length > this.MaxLength)
                entry.Text = e.NewTextValue.Substring(0, MaxLength);
        }
    }
}
