/*
 * Drives the device configuration page: it builds an AquaMasterPO from the current device's config
 * page, rebuilds it on every device change, and answers the navigation menu and share button. The
 * menu always offers loading a stored template, and when edited values exist it also offers saving
 * them as a template or clearing them. Loading writes the template values into the device and
 * persists the device. Sharing turns the shown items into CSV lines and hands them to the mail
 * service as an attachment. Menu and share subscriptions last from OnViewAppearing to
 * OnViewDisappearing, while device-change and invalid-value subscriptions last for the view
 * model's lifetime.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AquaMaster.App.POs;
using AquaMaster.App.Services.ConfigTemplateRepository;
using AquaMaster.App.UI;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    public class ConfigViewModel : AmViewModel
    {
        /// <summary>
        /// The labels are translated once, and the action sheet's returned choice is compared
        /// against this same text.
        /// </summary>
        private readonly string _deleteConfigLabel = "Label.Common.Clear".Translate();
        private readonly string _loadFromTemplateLabel = "Label.Config.LoadFromTemplate".Translate();
        private readonly string _saveTemplateLabel = "Label.Config.SaveAsTemplate".Translate();
        private readonly string _shareLabel = "Label.Share".Translate();
        private AquaMasterPO _aquaMasterPo;
        private readonly ICurrentDevice _currentDevice;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IMailService _mailService;
        private readonly IMvxMessenger _messenger;
        private readonly IConfigTemplateRepository _templateRepository;
        private MvxSubscriptionToken _currentDeviceChangedToken;
        private MvxSubscriptionToken _invalidValueEnteredEventToken;
        private MvxSubscriptionToken _navButtonClickedToken;
        private MvxSubscriptionToken _navShareButtonClickedToken;

        public ConfigViewModel(ICurrentDevice currentDevice, IConfigTemplateRepository templateRepository,
            IDeviceRepository deviceRepository, IMvxMessenger messenger, IMailService mailService)
        {
            _currentDevice = currentDevice;
            _templateRepository = templateRepository;
            _deviceRepository = deviceRepository;
            _messenger = messenger;
            _mailService = mailService;
            // The alert is shown on the main thread whatever thread publishes the event; it only
            // informs and offers an OK button.
            _invalidValueEnteredEventToken = _messenger.SubscribeOnMainThread<InvalidValueEnteredEvent>(async e =>
            {
                await
                    DisplayAlertDialog(new DisplaySingleChoiceAlertArgs(string.Empty,
                        "App.Message.InvalidValue".Translate(), "Label.Ok".Translate()));
            });
            // Each device change rebuilds the presentation object; GeneratePo first disposes and
            // clears the old one.
            _currentDeviceChangedToken = _messenger.Subscribe<CurrentDeviceChangedEvent>(async evt =>
            {
                AquaMasterPo = await GeneratePo();
            });
        }

        public AquaMasterPO AquaMasterPo
        {
            get { return _aquaMasterPo; }
            set
            {
                // Raises the notification on every assignment, so bindings see the null set at the
                // start of a rebuild and then the new object.
                _aquaMasterPo = value;
                RaisePropertyChanged("AquaMasterPo");
            }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            _navButtonClickedToken = _messenger.Subscribe<NavButtonClickedEvent>(NavMenuClickedHandler);
            _navShareButtonClickedToken = _messenger.Subscribe<NavShareButtonClickedEvent>(NavShareClickedHandler);
            // Builds here only on the first appearance with a config page loaded; later rebuilds
            // come from the device-change event. The build runs on the thread pool and assigns its
            // result from there.
            if (_currentDevice.ConfigPage != null && _aquaMasterPo == null)
                Task.Run(async () => { AquaMasterPo = await GeneratePo(); });
        }

        private async void NavShareClickedHandler(NavShareButtonClickedEvent obj)
        {
            if (AquaMasterPo != null)
            {
                var csvFormatted = new List<string>();
                var configurationVariable = "VARIABLE_TEXT".Translate();
                var configurationValue = "VALUE_TEXT".Translate();
                // Each line is "name;value" ending in CRLF, and the header row uses the translated
                // column titles.
                csvFormatted.Add(string.Format("{0};{1}\r\n", configurationVariable, configurationValue));
                foreach (var category in AquaMasterPo.Categories)
                {
                    foreach (var item in category.Items)
                    {
                        // Items with no value or empty display text are left out of the export.
                        if (item.Value != null && !string.IsNullOrEmpty(item.ValueText))
                        {
                            if (item.Value.DataType != AquaMaster.Core.AmDevice.Definition.AquaMaster.valueDataType.DATE_TIME.ToString())
                            {
                                csvFormatted.Add(string.Format("{0};{1}\r\n", item.Title, item.ValueText));
                            }
                            else
                            {
                                // Date-time values are read from the first four bytes, in the
                                // machine's byte order, as an unsigned count of seconds since the
                                // Unix epoch in UTC. For example, 86400 gives exactly one day
                                // after the epoch, written in the culture's general date and long
                                // time format.
                                var timeT = System.BitConverter.ToUInt32(item.Value.Value, 0);
                                var dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                                dt = dt.AddSeconds(timeT);


                                csvFormatted.Add(string.Format("{0};{1:G}\r\n", item.Title, dt));
                            }
                            if (!string.IsNullOrEmpty(item.UnitsText))
                            {
                                // Units go on their own line as "unit name = unit text", right
                                // after the value line they belong to.
                                csvFormatted.Add(string.Format("{0} = {1}\r\n", item.Units?.Name, item.UnitsText));
                            }
                        }
                    }
                }

                // The date in the subject and file name is the device's last access day if known,
                // otherwise today.
                var now = System.DateTime.Now.ToString("yyyy-MM-dd");
                if (_currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess != null)
                    now = _currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess.Value.ToString("yyyy-MM-dd");

                await this._mailService.ComposeEmail(string.Empty,
                    string.Empty,
                    string.Format("{0} - <{1}_{2}>",
                        "Share.ConfTitle".Translate(),
                        _currentDevice.AmDevice.CurrentDeviceInfo.DeviceTag,
                        now),
                    "Share.ConfMessage".Translate(), isHtml: false,
                    attachments: new List<EmailAttachment>
                    {
                        new EmailAttachment()
                        {
                            ContentType =  "text/csv",
                            FileName = string.Format("Configuration values - <{0}_{1}>.csv",
                                _currentDevice.AmDevice.CurrentDeviceInfo.DeviceTag, now),
                            Content = csvFormatted.ToArray()
                        }
                    });
            }
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            // Ending these subscriptions means menu and share clicks reach this page only while it
            // is shown.
            _navButtonClickedToken.Dispose();
            _navShareButtonClickedToken.Dispose();
        }

        private async void NavMenuClickedHandler(NavButtonClickedEvent s)
        {
            // Without a loaded device that has a non-empty ID, the menu does nothing.
            if (_currentDevice.AmDevice != null && !string.IsNullOrEmpty(_currentDevice.AmDevice.CurrentDeviceInfo.DeviceId))
            {
                var items = new List<string>() { _loadFromTemplateLabel };
                if (_currentDevice.AmDevice.EditedConfigValues.Any())
                {
                    items.Add(_saveTemplateLabel);
                    items.Add(_deleteConfigLabel);
                }

                var action =
                    await
                        DisplayActionSheet(new ActionSheetArgs(null, null, null,
                            items.ToArray()));

                // The sheet returns the chosen label text; any other result, such as dismissing
                // the sheet, matches none of the branches.
                if (action == _saveTemplateLabel)
                {
                    SaveAsTemplateAction();
                }
                else if (action == _loadFromTemplateLabel)
                {
                    await LoadFromTemplateAction();
                }
                else if (action == _deleteConfigLabel)
                {
                    DeleteConfigAction();
                }
            }
        }

        private void DeleteConfigAction()
        {
            // Clearing is requested by event, and this view model does not change the edited
            // values itself.
            _messenger.Publish(new DeleteEditedConfigRequestEvent(this));
        }

        private void SaveAsTemplateAction()
        {
            // The name counts existing templates, e.g. device "X" with 3 stored templates gives
            // "X_3"; after a deletion the count can repeat an existing name, and the next free
            // number is taken instead.
            var templateName = string.Format("{0}_{1}", _currentDevice.AmDevice.CurrentDeviceInfo.DeviceName,
                _templateRepository.GetAll().Count());
            var names = _templateRepository.GetAll().Select(t => t.Name).ToList();
            // For example, with templates "X_1", "X_2" and "X_3" the count gives "X_3", which is
            // taken, so the loop starts at 4, tries "X_4" and stops.
            for (var number = names.Count + 1; names.Contains(templateName); number++)
                templateName = string.Format("{0}_{1}", _currentDevice.AmDevice.CurrentDeviceInfo.DeviceName, number);
            // The values are copied into a new list, so later additions or removals on the
            // device's list leave the template unchanged; each save gets a fresh GUID.
            _templateRepository.Upsert(new ConfigTemplate
            {
                Id = System.Guid.NewGuid(),
                Name = templateName,
                TemplateValues = new List<DeviceValue>(_currentDevice.AmDevice.EditedConfigValues)
            });
            // The translated message is a format string that receives the template name.
            _messenger.Publish(new ToastMessageEvent(this,
                string.Format("App.Info.ConfigTemplateSaved".Translate(), templateName)));
        }

        private async Task LoadFromTemplateAction()
        {
            var noTemplatesText = "App.Info.NoConfigTemplatesAvailable".Translate();
            var availableTemplates = _templateRepository.GetAll().Select(t => t.Name).ToArray();
            if (availableTemplates.Length == 0)
            {
                // With no templates the sheet shows one placeholder entry, and choosing it is
                // ignored below.
                availableTemplates = new[] {noTemplatesText};
            }
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // only Windows Phone waits 100 ms before this second sheet opens.
            await Task.Delay(Device.OnPlatform(0, 0, 100));
            var template = await
                DisplayActionSheet(new ActionSheetArgs("Label.Config.SelectTemplate".Translate(), null, null,
                    availableTemplates));

            if (!string.IsNullOrEmpty(template) && template != noTemplatesText)
            {
                // The template is looked up by its shown name; its values replace the device's
                // edited values, and the device is saved under its info Id.
                var val = _templateRepository.Read(template).TemplateValues;
                _currentDevice.AmDevice.EditedConfigValues = val;
                _deviceRepository.Upsert(_currentDevice.AmDevice.CurrentDeviceInfo.Id, _currentDevice.AmDevice);
            }
            // Published even when nothing was chosen, carrying whatever edited values the device
            // now holds.
            _messenger.Publish(new TemplateLoadedEvent(this, _currentDevice.AmDevice.EditedConfigValues));
        }

        private async Task<AquaMasterPO> GeneratePo()
        {
            AquaMasterPo?.Dispose();
            AquaMasterPo = null;
            var aquaMasterPO = new AquaMasterPO(_messenger);
            // Polls every 100 ms until the config page exists, and keeps waiting for as long as
            // there is none.
            while (_currentDevice.ConfigPage == null)
            {
                await Task.Delay(100);
            }
            if (_currentDevice != null)
            {
                var securityVariable = _currentDevice.AmDevice.GetSecurityFeature();
                aquaMasterPO.Populate(_currentDevice.AmDevice, securityVariable, _currentDevice.ConfigPage.PageItemsGroups);
            }
            // A build that ran meanwhile has set an object that this one replaces, so it is released.
            AquaMasterPo?.Dispose();
            return aquaMasterPO;
        }
    }
}
