using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace AquaMaster.Core.Infrastructure
{
    /// <summary>
    /// Base of the app's view models: told by its AmPage when the view appears and disappears;
    /// closes itself, goes back to the first page and shows alerts and action sheets on the
    /// application's main page.
    /// </summary>
    public abstract class AmViewModel : MvxViewModel
    {
        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public virtual void OnViewAppearing()
        {
        }

        public virtual void OnViewDisappearing()
        {
        }

        protected void Close()
        {
            Close(this);
        }

        protected void PopToRoot(bool animated)
        {
            Application.Current.MainPage.Navigation.PopToRootAsync(animated);
        }

        protected Task DisplayAlertDialog(DisplaySingleChoiceAlertArgs args)
        {
            return Application.Current.MainPage.DisplayAlert(args.Title, args.Message, args.Cancel);
        }

        /// <summary>
        /// True when the user chose the Accept button.
        /// </summary>
        protected Task<bool> DisplayAlertDialog(DisplayMultiChoiceAlertArgs args)
        {
            return Application.Current.MainPage.DisplayAlert(args.Title, args.Message, args.Accept, args.Cancel);
        }

        /// <summary>
        /// The text of the chosen button.
        /// </summary>
        protected Task<string> DisplayActionSheet(ActionSheetArgs args)
        {
            return Application.Current.MainPage.DisplayActionSheet(args.Title, args.Cancel, args.Destruction, args.Buttons);
        }
    }
}
