/*
 * Attached to an Entry, this behavior keeps the PIN text to four characters and reports whether it
 * is complete. It subscribes to TextChanged on attach and unsubscribes on detach. On each change
 * it sets the read-only IsValid flag, tints the background while the text is incomplete, and trims
 * any extra characters.
 */
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Behaviors {
    public class EditPinBehavior : Behavior<Entry> {
        /// <summary>
        /// Only this class holds the key, so bindings can read IsValid but cannot set it.
        /// </summary>
        static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(EditPinBehavior), default(bool));

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public bool IsValid {
            get {
                return (bool)GetValue(IsValidProperty);
            }
            private set {
                SetValue(IsValidPropertyKey, value);
            }
        }

        protected override void OnAttachedTo(Entry bindable) {
            bindable.TextChanged += bindable_TextChanged;
        }

        void bindable_TextChanged(object sender, TextChangedEventArgs e) {
            var entry = sender as Entry;
            if (entry == null) {
                return;
            }

            // IsValid is computed before trimming: typing "12345" first marks it invalid, then the
            // trimmed "1234" raises TextChanged again and marks it valid.
            IsValid = entry.Text.Length == 4;
            entry.BackgroundColor = IsValid ? Color.Default : Color.FromHex("#11FF0000");
            if (entry.Text.Length > 4) {
                entry.Text = entry.Text.Remove(4, entry.Text.Length - 4);
            }
        }

        protected override void OnDetachingFrom(Entry bindable) {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }
}
