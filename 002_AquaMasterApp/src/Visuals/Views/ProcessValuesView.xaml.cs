/*
 * Code-behind for a XAML-defined view derived from AmView; the constructor only loads its markup.
 */
namespace AquaMaster.App.Visuals.Views {
    using global::System;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    using AquaMaster.Core.Infrastructure;

    public partial class ProcessValuesView : AmView {
        
        public ProcessValuesView() {
            // Builds the controls declared in the matching XAML; named elements stay null until
            // this runs.
            this.InitializeComponent();
        }
    }
}
