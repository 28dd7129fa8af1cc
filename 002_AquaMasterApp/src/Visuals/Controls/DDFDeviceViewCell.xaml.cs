/*
 * Code-behind for a Xamarin.Forms list cell whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Controls
{
    public partial class DDFDeviceViewCell : ViewCell
    {
        public DDFDeviceViewCell()
        {
            // Loads the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
