/*
 * Keeps a nullable DateTime in step with a date picker and a time picker. Changes to Value pass
 * through the property callback into ShowValue, which sets both pickers. User edits pass from the
 * pickers' events through TakeValue back into Value. The _showing flag stops the two paths from
 * feeding each other.
 */
using System;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Controls
{
    /// <summary>
    /// Edits a date and time with a date picker and a time picker side by side. Value is two-way:
    /// picking a date or time writes the combined local time; setting Value moves both pickers.
    /// </summary>
    public class DateTimeControl : ContentView
    {
        /// <summary>
        /// TwoWay is the default, so a binding that names no mode still writes picked values back
        /// to its source.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            propertyName: "Value",
            returnType: typeof(DateTime?),
            declaringType: typeof(DateTimeControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((DateTimeControl)bindable).ShowValue((DateTime?)newValue);
            });

        private readonly DatePicker _datePicker = new DatePicker { HorizontalOptions = LayoutOptions.FillAndExpand };
        private readonly TimePicker _timePicker = new TimePicker { HorizontalOptions = LayoutOptions.FillAndExpand };
        /// <summary>
        /// True only while ShowValue writes the pickers, so the events those writes raise are not
        /// turned back into a new Value.
        /// </summary>
        private bool _showing;

        public DateTimeControl()
        {
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _datePicker, _timePicker }
            };
            _datePicker.DateSelected += (sender, e) => TakeValue();
            // The time picker is watched through PropertyChanged, filtered to TimeProperty.
            _timePicker.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    TakeValue();
                }
            };
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void ShowValue(DateTime? value)
        {
            // A null Value leaves the pickers on whatever they last showed.
            if (!value.HasValue)
            {
                return;
            }

            // The value is converted to local time before it is split. For example, 22:30 UTC
            // viewed at UTC+2 shows the next day at 00:30.
            var local = value.Value.ToLocalTime();
            _showing = true;
            _datePicker.Date = local.Date;
            _timePicker.Time = local.TimeOfDay;
            _showing = false;
        }

        private void TakeValue()
        {
            if (!_showing)
            {
                // Midnight of the picked date plus the picked time span, marked Local: 5 March and
                // 14:15 give 5 March 14:15. Setting Value calls ShowValue again, which writes the
                // same date and time back.
                Value = DateTime.SpecifyKind(_datePicker.Date.Date + _timePicker.Time, DateTimeKind.Local);
            }
        }
    }
}
