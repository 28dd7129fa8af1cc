// Stands in for MvvmCross 5 (MvvmCross.Core.ViewModels.MvxViewModelRequest, MvxViewModelRequest<T>): which view
// model to show and the values for its Init.
using System;

namespace MvvmCross.Core.ViewModels
{
    public class MvxViewModelRequest
    {
        /// <summary>
        /// Unlike MvvmCross, this stub ignores presentationBundle and requestedBy instead of
        /// keeping them as PresentationValues and RequestedBy.
        /// </summary>
        public MvxViewModelRequest(Type viewModelType, MvxBundle parameterBundle, MvxBundle presentationBundle, MvxRequestedBy requestedBy)
        {
            ViewModelType = viewModelType ?? throw new ArgumentNullException(nameof(viewModelType));
            ParameterValues = parameterBundle;
        }

        public Type ViewModelType { get; }

        public MvxBundle ParameterValues { get; }

        public static MvxViewModelRequest GetDefaultRequest(Type viewModelType)
            => new MvxViewModelRequest(viewModelType, null, null, MvxRequestedBy.Unknown);
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(MvxBundle parameterBundle, MvxBundle presentationBundle, MvxRequestedBy requestedBy)
            : base(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy)
        {
        }
    }
}
