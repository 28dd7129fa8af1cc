/*
 * Holds the side drawer's open state and exposes the device list and shell view models for
 * binding. Show and hide drawer events from the messenger set IsPresented, so any publisher can
 * open or close the drawer without a reference to this class.
 */
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Infrastructure;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Logic.Presentation
{
    public class SideMenuViewModel : AmViewModel
    {
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Both tokens are kept in fields because a messenger subscription lasts only while its
        /// token is referenced.
        /// </summary>
        private MvxSubscriptionToken _hideSideDrawerToken;
        private bool _isPresented;
        private MvxSubscriptionToken _showSideDrawerToken;

        public SideMenuViewModel(DevicesListViewModel dlvm, ShellViewModel svm, IMvxMessenger messenger)
        {
            _messenger = messenger;
            Dlvm = dlvm;
            Svm = svm;
            _hideSideDrawerToken = _messenger.Subscribe<HideSideDrawerEvent>(HideSideDrawer);
            _showSideDrawerToken = _messenger.Subscribe<ShowSideDrawerEvent>(ShowSideDrawer);
        }

        public bool IsPresented
        {
            get => _isPresented;
            set => SetProperty(ref _isPresented, value);
        }

        public DevicesListViewModel Dlvm { get; private set; }

        public ShellViewModel Svm { get; private set; }

        private void HideSideDrawer(HideSideDrawerEvent obj)
        {
            IsPresented = false;
        }

        private void ShowSideDrawer(ShowSideDrawerEvent obj)
        {
            IsPresented = true;
        }
    }
}
