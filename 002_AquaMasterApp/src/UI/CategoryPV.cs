/*
 * A category that can open a logger view. Each read of LoggerCommand makes a new command. Running
 * it does nothing without a LoggerOption; otherwise it writes that option into a bundle and asks
 * the resolved view dispatcher to show the logger view model with it.
 */
using AquaMaster.App.Logic.Presentation;
using AquaMaster.Core.Logger;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace AquaMaster.App.UI
{
    public class CategoryPV : Category
    {
        private LoggerOption _loggerOption;

        public LoggerOption LoggerOption
        {
            get { return _loggerOption; }
            set { SetProperty(ref _loggerOption, value); }
        }

        public MvxCommand LoggerCommand => new MvxCommand(() =>
        {
            if (LoggerOption == null)
                return;

            var dispatcher = Mvx.Resolve<IMvxViewDispatcher>();
            var presentationBundle = new MvxBundle();
            presentationBundle.Write(LoggerOption);

            var request = new MvxViewModelRequest<LoggerViewModel>(
            presentationBundle, null, MvxRequestedBy.Unknown);

            dispatcher.ShowViewModel(request);
        });
    }
}
