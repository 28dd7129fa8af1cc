/*
 * Holds bindable header state: a title, a title image, share and more commands and a visibility
 * flag for each control, each raising change notification through SetProperty. It has no behaviour
 * of its own. Nothing here assigns the commands, so they stay null until a caller sets them, and
 * both controls start hidden.
 */
using System.Windows.Input;
using AquaMaster.Core.Infrastructure;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Logic.Parts
{
    public class HeaderPartViewModel : AmViewModel
    {
        private readonly IMvxMessenger _messenger;
        private bool _moreControlVisible;
        private bool _shareControlVisible;
        private string _title;
        private string _titleImage;
        private ICommand _moreCommand;
        private ICommand _shareCommand;

        public HeaderPartViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;

            _shareControlVisible = false;
            _moreControlVisible = false;
        }

        public ICommand ShareCommand
        {
            get { return _shareCommand; }
            // Replacing the command raises a change so a bound button picks up the new one.
            set { SetProperty(ref _shareCommand, value); }
        }

        public ICommand MoreCommand
        {
            get { return _moreCommand; }
            set { SetProperty(ref _moreCommand, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool MoreControlVisible
        {
            get { return _moreControlVisible; }
            set { SetProperty(ref _moreControlVisible, value); }
        }

        public string TitleImage
        {
            get { return _titleImage; }
            set { SetProperty(ref _titleImage, value); }
        }

        public bool ShareControlVisible
        {
            get { return _shareControlVisible; }
            set { SetProperty(ref _shareControlVisible, value); }
        }
    }
}
