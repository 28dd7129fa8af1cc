// Stands in for MvvmCross 5 (MvvmCross.Core.ViewModels.IMvxViewModel, MvxViewModel, MvxNavigatingObject,
// MvxPresentationHint, MvxClosePresentationHint): view models and the navigation calls they make. Navigation goes
// through the IMvxViewDispatcher in the Mvx container.
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        /// <summary>Called once after construction and Init, when the view model is loaded.</summary>
        void Start();
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Shows TViewModel: built from the container, Init called with the properties of parameterValuesObject by
        /// name (or with the object itself), Start called, its page pushed.
        /// </summary>
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
        {
            MvxBundle parameters = null;
            if (parameterValuesObject != null)
            {
                parameters = parameterValuesObject as MvxBundle;
                if (parameters == null)
                {
                    parameters = new MvxBundle();
                    parameters.Write(parameterValuesObject);
                }
            }
            return Dispatcher.ShowViewModel(new MvxViewModelRequest(typeof(TViewModel), parameters, null, MvxRequestedBy.Unknown));
        }

        /// <summary>Removes the page that shows viewModel.</summary>
        protected bool Close(IMvxViewModel viewModel) => ChangePresentation(new MvxClosePresentationHint(viewModel));

        protected bool ChangePresentation(MvxPresentationHint hint) => Dispatcher.ChangePresentation(hint);

        private static IMvxViewDispatcher Dispatcher => Mvx.Resolve<IMvxViewDispatcher>();
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        protected MvxViewModel()
        {
        }

        public virtual void Start()
        {
        }
    }

    public abstract class MvxPresentationHint
    {
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }
}
