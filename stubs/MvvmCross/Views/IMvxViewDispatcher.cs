// Stands in for MvvmCross 5 (MvvmCross.Core.Views.IMvxViewDispatcher): shows view models and applies
// presentation hints. The Forms implementation is MvvmCross.Forms.Presenters.MvxFormsPagePresenter.
using MvvmCross.Core.ViewModels;

namespace MvvmCross.Core.Views
{
    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);

        bool ChangePresentation(MvxPresentationHint hint);
    }
}
