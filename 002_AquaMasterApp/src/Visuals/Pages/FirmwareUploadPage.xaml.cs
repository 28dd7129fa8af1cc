using Xamarin.Forms.Xaml;

namespace AquaMaster.App.Visuals.Pages
{
    using Core.Infrastructure;

    /// <summary>
    /// Description of FirmwareUploadPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirmwareUploadPage : AmPage
    {
        #region Constructor

        /// <summary>
        /// Initialises a new instance of the FirmwareUploadPage class.
        /// </summary>
        public FirmwareUploadPage()
        {
            // Builds the controls declared in the XAML; nothing in the page exists until this
            // runs, so it must stay first.
            InitializeComponent();
        }

        #endregion Constructor
    }
}
