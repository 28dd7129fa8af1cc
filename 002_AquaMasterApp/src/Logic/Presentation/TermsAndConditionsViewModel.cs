/*
 * A terms-and-conditions view model that, on each appearing, loads a platform-specific embedded
 * text resource on a background task after a 300 ms delay, then hides the busy indicator and shows
 * the text. The agree button shows only while Settings.ToCAgreed is false. Agreeing records the
 * flag, closes this view, shows the side menu and removes this page from navigation.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using AquaMaster.App.Logic.Parts;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMasterCommon;
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    public class TermsAndConditionsViewModel : AmViewModel
    {
        private bool _indicatorVisibility;
        private string _toCText;
        private bool _licenseTextVisibility;
        private bool _showAgreeButton;

        public bool ShowAgreeButton
        {
            get { return _showAgreeButton; }
            set
            {
                SetProperty(ref _showAgreeButton, value, nameof(ShowAgreeButton));
            }
        }

        public TermsAndConditionsViewModel(HeaderPartViewModel hpvm)
        {
            Hpvm = hpvm;
            Hpvm.Title = "Label.TermsAndConditions".Translate();
            Hpvm.TitleImage = "ic_info2.png";
            // The screen starts with the indicator on and the text hidden, and LoadData flips both
            // once loading finishes.
            IndicatorVisibilty = true;
            LicenseTextVisibilty = false;
            ShowAgreeButton = !Settings.ToCAgreed;
        }
        public HeaderPartViewModel Hpvm { get; set; }

        public string ToCText
        {
            get { return _toCText; }
            set
            {
                SetProperty(ref _toCText, value, nameof(ToCText));
            }
        }

        public bool IndicatorVisibilty
        {
            get { return _indicatorVisibility; }
            set
            {
                SetProperty(ref _indicatorVisibility, value, nameof(IndicatorVisibilty));
            }
        }

        public bool LicenseTextVisibilty
        {
            get { return _licenseTextVisibility; }
            set
            {
                SetProperty(ref _licenseTextVisibility, value, nameof(LicenseTextVisibilty));
            }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            LoadData();
        }

        /// <summary>
        /// The resource name includes the platform, so on Android it is
        /// "AquaMaster.App.Resources.TaC_Android.txt".
        /// </summary>
        private string TaC => $"AquaMaster.App.Resources.TaC_{Device.RuntimePlatform}.txt";

        public ICommand AgreedCommand
        {
            get
            {
                // A new command is created on each read of the property.
                return new MvxCommand(() =>
                {
                    Settings.ToCAgreed = true;
                    Close();
                    ShowViewModel<SideMenuViewModel>();
                    // The flag is saved before closing, so the agree button is hidden the next
                    // time this view model is created.
                    ChangePresentation(new RemovePageFormNavigationHint(this));
                });
            }
        }

        /// <summary>
        /// Async void and called on every appearing, so the text is reloaded each time the view is
        /// shown.
        /// </summary>
        private async void LoadData()
        {
            await Task.Delay(300);
            ToCText = await Task.Run(() =>
            {
                Stream stream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(TaC);
                // The stream is null when no embedded resource has that name, and the screen then
                // shows empty text.
                if (stream == null) return string.Empty;
                using (StreamReader reader = new StreamReader(stream))
                {
                    try
                    {
                        return reader.ReadToEnd();
                    }
                    catch
                    {
                        // A read failure yields empty text instead of an exception.
                        return string.Empty;
                    }
                }
            });
            // Runs whether or not any text was loaded, so the indicator always ends up hidden.
            IndicatorVisibilty = false;
            LicenseTextVisibilty = true;
        }
    }
}
