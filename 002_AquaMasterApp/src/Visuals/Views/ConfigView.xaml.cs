namespace AquaMaster.App.Visuals.Views {
    using global::System;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    using AquaMaster.Core.Infrastructure;

    public partial class ConfigView : AmView {
        
        /// <summary>
        /// The XAML wraps the group repeater in a ScrollView, binds it to AquaMasterPo.Categories, and
        /// draws each group with ConfigViewGroupTemplate.
        /// </summary>
        public ConfigView() {
            this.InitializeComponent();
        }
    }
}
