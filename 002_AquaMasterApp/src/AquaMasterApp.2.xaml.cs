using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AquaMasterCommon;
using AquaMasterCommon.Platform;

namespace AquaMaster.App
{
	public partial class AquaMasterApp : Xamarin.Forms.Application
	{
		/// <summary>
		/// Loads this class's compiled XAML markup, bringing in app resources and styles.
		/// </summary>
		void InitializeComponent()
		{
			this.LoadFromXaml (typeof(AquaMasterApp));
		}
	}
}
