/*
 * Lists the CSV files in persistent storage and lets the user mark files by tapping them, delete
 * files, and mail the marked files as attachments. The list is reloaded from storage each time the
 * view appears. Toggling or removing a file rebuilds the collection so bound rows redraw. Every
 * collection change also re-notifies HasAnyCsv.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AquaMaster.App.Logic.Parts;
using AquaMaster.Core.Services;
using AquaMaster.Core.Infrastructure;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace AquaMaster.App.Logic.Presentation
{
    public class MailCsvAttachmentChoiceViewModel : AmViewModel
    {
        /// <summary>
        /// One row of the list. Selected raises no change notification, so the row's view learns of
        /// a new value only when the item is re-added by RefreshFilesList.
        /// </summary>
        public class FileNamePath
        {
            public string FilePath { get; set; }
            public string FileName { get; set; }
            public bool Selected { get; set; }
        }

        private const string TitleImage = "ic_templates2.png";
        private readonly IPersistentStore _persistentStore;
        private FileNamePath _selectedCsv;

        public MailCsvAttachmentChoiceViewModel(HeaderPartViewModel hpvm,
            IPersistentStore persistentStore)
        {
            _persistentStore = persistentStore;
            Hpvm = hpvm;
            Hpvm.Title = "Logger data list:";
            Hpvm.TitleImage = TitleImage;

            CsvList = new ObservableCollection<FileNamePath>();
            // Clear and every Add each raise this notification, so HasAnyCsv stays current through
            // loads and rebuilds.
            CsvList.CollectionChanged += (s, e) => RaisePropertyChanged(() => HasAnyCsv);
            RemoveCsvFileCommand = new MvxCommand<FileNamePath>(RemoveCsvFileAction);

            SendMailCommand = new MvxCommand(SendEmailAction);
        }

        private async void SendEmailAction()
        {
            // Only marked rows become attachments. Each file's text is read from storage and
            // waited on here, then wrapped as a single-element content array. If nothing is
            // marked, the list is empty and the mail is still composed.
            var attachments = CsvList.Where(fileNamePath => fileNamePath.Selected)
                .Select(fileNamePath => new EmailAttachment
                {
                    FileName = fileNamePath.FileName,
                    Content = new[] { _persistentStore.ReadFile(fileNamePath.FilePath).Result },
                    ContentType = "text"
                })
                .ToList();

            // The mail service is resolved from the Mvx container at send time, not injected.
            await Mvx.Resolve<IMailService>()
                .ComposeEmail(
                    string.Empty,
                    string.Empty,
                    "AquaMaster4 - Logger Data",
                    "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum.",
                    false,
                    attachments);
        }

        public MvxCommand SendMailCommand { get; }

        public MvxCommand<FileNamePath> RemoveCsvFileCommand { get; set; }

        public HeaderPartViewModel Hpvm { get; set; }

        public ObservableCollection<FileNamePath> CsvList { get; set; }

        /// <summary>
        /// Selecting a row works as a toggle. Picking a row whose Selected is false sets it to
        /// true, and picking it again sets it back. A null selection or an item no longer in the
        /// list is ignored after the value is stored.
        /// </summary>
        public FileNamePath SelectedCsv
        {
            get { return _selectedCsv; }
            set
            {
                SetProperty(ref _selectedCsv, value, () => SelectedCsv);
                if (_selectedCsv == null || !CsvList.Contains(_selectedCsv))
                {
                    return;
                }
                CsvList[CsvList.IndexOf(_selectedCsv)].Selected = !CsvList[CsvList.IndexOf(_selectedCsv)].Selected;
                RefreshFilesList();
            }
        }

        /// <summary>
        /// The file is deleted from storage before its row is removed, then the rows are rebuilt.
        /// </summary>
        private void RemoveCsvFileAction(FileNamePath file)
        {
            _persistentStore.DeleteFile(file.FilePath);
            CsvList.Remove(file);
            RefreshFilesList();
        }

        public bool HasAnyCsv
        {
            get { return CsvList.Any(); }
        }

        /// <summary>
        /// A null result from the store is treated as no files. Each load creates fresh rows, so
        /// every mark is cleared.
        /// </summary>
        private void LoadFilesList()
        {
            CsvList.Clear();

            foreach (string fn in _persistentStore.ListAllFiles("*.csv") ?? new string[0])
            {
                CsvList.Add(new FileNamePath { FilePath = fn, FileName = Path.GetFileName(fn), Selected = false });
            }
        }

        /// <summary>
        /// Re-adds the same row instances so the bound list raises fresh notifications and redraws
        /// each row's Selected state.
        /// </summary>
        private void RefreshFilesList()
        {
            var tmp = CsvList.ToList();
            CsvList.Clear();
            foreach (var item in tmp)
            {
                CsvList.Add(item);
            }
        }

        /// <summary>
        /// Reloading here picks up files that were added or deleted while the view was hidden.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            LoadFilesList();
        }
    }
}
