/*
 * Backs the About page. The constructor sets the header title and icon and the version string, and
 * shows the busy indicator. Each time the view appears, the license text is read from an embedded
 * resource on a background task, then the indicator is hidden and the text is shown.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Extensions;

namespace AquaMaster.App.Logic.Presentation
{
    using AquaMaster.App.Logic.Parts;

    internal class AboutViewModel : AmViewModel
    {
        /// <summary>
        /// This is a manifest resource name; when no embedded resource matches it,
        /// GetManifestResourceStream returns null and the text becomes empty.
        /// </summary>
        protected internal const string AboutResource = "AquaMaster.App.Resources.AboutText.txt";
        private bool _indicatorVisibility;
        private string _licenseText;
        private bool _licenseTextVisibility;
        private string _versionNum;

        public AboutViewModel(HeaderPartViewModel hpvm)
        {
            this.Hpvm = hpvm;

            Hpvm.Title = "Label.About".Translate();
            Hpvm.TitleImage = "ic_info2.png";

            VersionNum = VersionNumber.VersionNum;

            IndicatorVisibilty = true;
            LicenseTextVisibilty = false;
        }

        public HeaderPartViewModel Hpvm { get; set; }

        public string VersionNum
        {
            get { return _versionNum; }
            set { SetProperty(ref _versionNum, value); }
        }

        public string LicenseText
        {
            get { return _licenseText; }
            set { SetProperty(ref _licenseText, value); }
        }

        public bool IndicatorVisibilty
        {
            get { return _indicatorVisibility; }
            set { SetProperty(ref _indicatorVisibility, value); }
        }

        public bool LicenseTextVisibilty
        {
            get { return _licenseTextVisibility; }
            set { SetProperty(ref _licenseTextVisibility, value); }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            LoadData();
        }

        /// <summary>
        /// This is async void and started from OnViewAppearing, so every appearance reads the text
        /// again and then sets the visibilities. The 300 ms delay comes before the read.
        /// </summary>
        private async void LoadData()
        {
            await Task.Delay(300);
            this.LicenseText = await Task.Run(() =>
            {
                Stream stream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(AboutResource);
                if (stream == null)
                {
                    return string.Empty;
                }

                using (var reader = new StreamReader(stream))
                {
                    // A read failure yields an empty string instead of an exception, so the
                    // indicator is still swapped for the text.
                    try
                    {
                        return reader.ReadToEnd();
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
            });

            IndicatorVisibilty = false;
            LicenseTextVisibilty = true;
        }
    }
}
