using Xamarin.Forms;

namespace AquaMaster.App
{
	public partial class AquaMasterApp : global::Xamarin.Forms.Application
	{
		/// <summary>
		/// Builds one log row: date above time on the left, values on the right, all bound by name
		/// to the row's binding context.
		/// </summary>
		private object CreateLogEntryCell ()
		{
			var cell = new ViewCell ();
			var layout = new AbsoluteLayout ();

			cell.Height = 30;

			var dateLabel = new Label ();
			dateLabel.Margin = new Thickness (5, 0, 0, 0);
			// With PositionProportional only X and Y are fractions of the layout; width and height
			// stay in absolute units.
			AbsoluteLayout.SetLayoutBounds (dateLabel, new Rectangle (0, 0.25, 0.25, 0.5));
			AbsoluteLayout.SetLayoutFlags (dateLabel, AbsoluteLayoutFlags.PositionProportional);
			dateLabel.Style = (Style)Resources ["WhiteValueStyle"];
			dateLabel.SetBinding (Label.TextProperty, "Date");
			layout.Children.Add (dateLabel);

			var timeLabel = new Label ();
			timeLabel.Margin = new Thickness (5, 0, 0, 0);
			// Y of 0.75 puts the time in the lower half, under the date at 0.25.
			AbsoluteLayout.SetLayoutBounds (timeLabel, new Rectangle (0, 0.75, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags (timeLabel, AbsoluteLayoutFlags.PositionProportional);
			timeLabel.Style = (Style)Resources ["WhiteValueStyle"];
			timeLabel.SetBinding (Label.TextProperty, "Time");
			layout.Children.Add (timeLabel);

			var valuesLabel = new Label ();
			valuesLabel.Margin = new Thickness (5);
			// X of 1 aligns the label's right edge with the layout's right edge.
			AbsoluteLayout.SetLayoutBounds (valuesLabel, new Rectangle (1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags (valuesLabel, AbsoluteLayoutFlags.PositionProportional);
			valuesLabel.Style = (Style)Resources ["WhiteValueStyle"];
			valuesLabel.SetBinding (Label.TextProperty, "Values");
			layout.Children.Add (valuesLabel);

			cell.View = layout;
			return cell;
		}
	}
}
