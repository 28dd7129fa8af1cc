/*
 * Fades the Image out and back in for 1.5 seconds each way, with a 5 second pause, for as long as
 * the view is visible. OnPropertyChanged starts a loop when the view is shown and cancels the
 * current fade when it is hidden.
 */
using AquaMasterCommon;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace AquaMaster.App.Visuals.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfigChangedNotificationControl : ContentView
	{
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand), typeof(ConfigChangedNotificationControl), null);

		public System.Windows.Input.ICommand Command
		{
			get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public ConfigChangedNotificationControl()
		{
			InitializeComponent ();
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == VisualElement.IsVisibleProperty.PropertyName)
			{
				if (IsVisible)
				{
					StatAnimation();
				}
				else
				{
					// The cancelled fade returns, and the IsVisible check after it ends the loop.
					Image.CancelAnimations();
				}
			}
		}

		// Counts the loops started; a loop ends once a later one has started.
		private int _animationRun;

		async void StatAnimation()
		{
			// Showing the view twice gives runs 1 and 2, so loop 1 stops at its next condition
			// check.
			var run = ++_animationRun;
			Device.BeginInvokeOnMainThread(async () =>
				 {
					 while (IsVisible && run == _animationRun)
					 {
						 await Image.FadeTo(opacity: 0, length: 1500);
						 // Checking after each fade stops the loop before the next fade or the 5
						 // second delay begins.
						 if (!IsVisible) return;
						 await Image.FadeTo(opacity: 1, length: 1500);
						 if (!IsVisible) return;
						 await Task.Delay(5000);
					 }
				 });
		}
	}
}
