using Xamarin.Forms;

namespace AquaMaster.App
{
  public partial class AquaMasterApp : Application
  {
    #region Constructors

    /// <summary>
    ///   Initializes a new instance of the AquaMasterApp .
    /// </summary>
    public AquaMasterApp()
    {
      // Loads the XAML resources, so the styles and card template exist before any page uses them.
      InitializeComponent();
    }

    #endregion
  }
}
