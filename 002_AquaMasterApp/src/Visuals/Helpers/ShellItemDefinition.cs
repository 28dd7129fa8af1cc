/*
 * Describes one shell entry: a header, a selection flag, and a view paired with its MvvmCross view
 * model. The generic subclass creates and wires both from the view model type.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Xamarin.Forms;

using AquaMaster.App.AppUI;

namespace AquaMaster.App.Visuals.Helpers {
    public class ShellItemDefinition<TMvxViewModel> : ShellItemDefinition
        where TMvxViewModel : MvxViewModel {
        public ShellItemDefinition() {
            // The view model is loaded first so it can become the view's BindingContext. The as
            // cast leaves it null if the loader returns a different type.
            ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(
                MvxViewModelRequest.GetDefaultRequest(typeof(TMvxViewModel)), null) as TMvxViewModel;
            var viewLoader = new MvxFormsViewLoader();
            View = viewLoader.LoadContentView(
                MvxViewModelRequest.GetDefaultRequest(typeof(TMvxViewModel)));
            View.BindingContext = ViewModel;
        }
    }

    public class ShellItemDefinition : ObservableObject {
        private bool _isSelected;

        public string Header { get; set; }

        public View View { get; protected set; }

        public MvxViewModel ViewModel { get; protected set; }

        public bool IsSelected {
            get => _isSelected;
            // Goes through the ObservableObject base's SetProperty, named by the property
            // expression, instead of writing the field directly.
            set => SetProperty(ref _isSelected, () => IsSelected, value);
        }
    }
}
