using MvvmCross.Core.ViewModels;

namespace AquaMaster.Core.Infrastructure
{
    /// <summary>
    /// Asks the presenter to take the page bound to the view model out of the navigation stack,
    /// wherever it stands in it.
    /// </summary>
    public class RemovePageFormNavigationHint : MvxClosePresentationHint
    {
        public RemovePageFormNavigationHint(IMvxViewModel viewModel) : base(viewModel)
        {
        }
    }
}
