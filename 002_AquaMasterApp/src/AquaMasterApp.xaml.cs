using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace AquaMaster.App
{
	public partial class AquaMasterApp : Xamarin.Forms.Application
	{
		/// <summary>
		/// InitializeComponent must run first so XAML-declared resources exist before use.
		/// </summary>
		public AquaMasterApp ()
		{
			InitializeComponent ();
		}
	}
}
