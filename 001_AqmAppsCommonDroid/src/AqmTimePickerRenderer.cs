/*
 * Renders a Xamarin.Forms TimePicker on Android as a read-only EditText that shows the time as
 * two-digit hours and minutes, for example 09:05, and opens a 24-hour TimePickerDialog when tapped
 * or focused. The chosen hour and minute go through OnTimeSet into the element's TimeProperty.
 * That change comes back through OnElementPropertyChanged, which rewrites the text, so the text
 * always follows the element's value.
 */
namespace AqmAppsCommon.Droid
{
    using System;
    using Android.App;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Android.Widget;
    using Android.Graphics;
    using Android.Views;
    using TimePicker = Xamarin.Forms.TimePicker;

    public class AqmTimePickerRenderer : ViewRenderer<TimePicker, EditText>, TimePickerDialog.IOnTimeSetListener
    {
        TimePickerDialog dialog;

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                SetNativeControl(new EditText(Forms.Context));

                Control.Click += Control_Click;
                Control.Text = e.NewElement.Time.ToString(@"hh\:mm");
                // Clearing the key listener stops the keyboard from editing the text, so the time
                // can change only through the dialog.
                Control.KeyListener = null;
                Control.FocusChange += Control_FocusChange;

                Control.SetTextColor(global::Android.Graphics.Color.White);
            }
        }

        void Control_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            // Opening on focus as well as on click means the dialog also appears when focus
            // arrives without a tap.
            if (e.HasFocus) ShowTimePicker();
        }

        void Control_Click(object sender, EventArgs e)
        {
            ShowTimePicker();
        }

        private void ShowTimePicker()
        {
            // The dialog is created once; each later opening starts it on the current Element.Time.
            if (dialog == null)
               dialog = new TimePickerDialog(global::Xamarin.Forms.Forms.Context, this, Element.Time.Hours, Element.Time.Minutes, true);
            else
               dialog.UpdateTime(Element.Time.Hours, Element.Time.Minutes);
            dialog.Show();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
               Control.Text = Element.Time.ToString(@"hh\:mm");
        }

        /// <summary>
        /// The dialog passes the picked values here, and seconds are set to zero: 14 and 30 give
        /// 14:30:00.
        /// </summary>
        public void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute)
        {
            Element.SetValue(TimePicker.TimeProperty, new TimeSpan(hourOfDay, minute, 0));
        }
    }
}
