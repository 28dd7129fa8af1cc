/*
 * Drives the process-values page, built from the device's process-values page into an
 * AquaMasterPVPO. Device-change events rebuild that object at any time, while the menu and share
 * handlers are subscribed on appearing and dropped on disappearing. The menu offers only a
 * simulated readout, and sharing mails the shown values as a timestamped CSV attachment. The
 * footer view model is passed in and exposed so the page can show last-access data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AquaMaster.App.Logic.Parts;
using AquaMaster.App.POs;
using AquaMaster.App.UI;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Helpers;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.CurrentDevice;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Logic.Presentation
{
    public class ProcessValuesViewModel : AmViewModel
    {
        private readonly string _labelSimulateReadout = "Label.SimulateReadout".Translate();
        private readonly string _labelSharePage = "Label.Share".Translate();
        private AquaMasterPO _aquaMasterPo;
        private readonly ICurrentDevice _currentDevice;
        private readonly IMailService _mailService;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Kept in a field so the device-change subscription stays alive for the view model's
        /// lifetime.
        /// </summary>
        private MvxSubscriptionToken _currentDeviceChangedToken;
        private MvxSubscriptionToken _navButtonClickedToken;
        private MvxSubscriptionToken _navShareButtonClickedToken;

        public ProcessValuesViewModel(FooterPartViewModel fpvm, ICurrentDevice currentDevice, IMvxMessenger messenger,
            IMailService mailService)
        {
            _currentDevice = currentDevice;
            _messenger = messenger;
            _mailService = mailService;
            _currentDeviceChangedToken = _messenger.Subscribe<CurrentDeviceChangedEvent>(async evt =>
            {
                AquaMasterPo = await GeneratePo();
            });
            Fpvm = fpvm;
        }

        public AquaMasterPO AquaMasterPo
        {
            get { return _aquaMasterPo; }
            set
            {
                _aquaMasterPo = value;
                RaisePropertyChanged("AquaMasterPo");
            }
        }

        /// <summary>
        /// Exposes the injected footer view model for the page to bind to.
        /// </summary>
        public FooterPartViewModel Fpvm { get; private set; }

        private async void NavMenuClickedHandler(NavButtonClickedEvent s)
        {
            var action = await DisplayActionSheet(new ActionSheetArgs(null, null, null, new[] {_labelSimulateReadout}));

            if (action == _labelSimulateReadout)
            {
                // ReadData runs on the thread pool, so the thread that handles the click is not
                // blocked while it works.
                await Task.Run(() => { AquamasterReadoutSimulator.ReadData(); });
            }
        }

        public override void OnViewDisappearing()
        {
            // These tokens come from OnViewAppearing, so the menu and share handlers run only
            // while the page is shown.
            _navButtonClickedToken.Dispose();
            _navShareButtonClickedToken.Dispose();
        }

        public override void OnViewAppearing()
        {
            _navButtonClickedToken = _messenger.Subscribe<NavButtonClickedEvent>(NavMenuClickedHandler);
            _navShareButtonClickedToken = _messenger.Subscribe<NavShareButtonClickedEvent>(NavShareClickedHandler);
            // Only the first appearance with a loaded page builds here; later builds follow device
            // changes.
            if (_currentDevice.PVPage != null && _aquaMasterPo == null)
                Task.Run(async () => { AquaMasterPo = await GeneratePo(); });
        }

        private async void NavShareClickedHandler(NavShareButtonClickedEvent obj)
        {
            if (_aquaMasterPo != null)
            {
                var csvFormatted = new List<string>();
                var rightNow = DateTime.Now;

                // The first line stamps the export with the current short date and long time in
                // the user's culture, followed by a blank line.
                csvFormatted.Add(String.Format("{0}: {1}, {2}: {3}\r\n\r\n",
                    "Label.Date".Translate(), rightNow.ToString("d"),
                    "Label.Time".Translate(), rightNow.ToString("T")));

                // GeneratePo here creates AquaMasterPVPO objects, and the cast relies on that to
                // reach their categories.
                foreach (
                    var categoryPv in ((AquaMasterPVPO) AquaMasterPo).Categories)
                {
                    foreach (var item in categoryPv.Items)
                    {
                        if (item.Value != null && !string.IsNullOrEmpty(item.ValueText))
                        {
                            // Lines read "title = value" with spaces in the title replaced by
                            // underscores, so "Flow rate" becomes "Flow_rate".
                            csvFormatted.Add(string.Format("{0} = {1}\r\n",
                                item.Title.Replace(" ", "_"), item.ValueText));
                            

                            if (!string.IsNullOrEmpty(item.UnitsText))
                            {
                                // The unit line uses CsvExportingHelper's readable form of the
                                // unit name and follows the value it qualifies.
                                csvFormatted.Add(string.Format("{0} = {1}\r\n",
                                            CsvExportingHelper.GetReadableName(item.Units?.Name),
                                            item.UnitsText));
                            }
                        }
                    }
                }

                // The subject and file name carry the last access day if known, else today's date.
                var now = DateTime.Now.ToString("yyyy-MM-dd");
                if (_currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess != null)
                    now = _currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess.Value.ToString("yyyy-MM-dd");


                await this._mailService.ComposeEmail(string.Empty,
                    string.Empty,
                    string.Format("{0} - <{1}_{2}>",
                        "Share.PvTitle".Translate(),
                        _currentDevice.AmDevice.CurrentDeviceInfo.DeviceTag,
                        now),
                    "Share.PvMessage".Translate(), isHtml: false,
                    attachments: new List<EmailAttachment>
                    {
                        new EmailAttachment()
                        {
                            ContentType = "text/csv",
                            FileName = string.Format("Process Values - <{0}_{1}>.csv",
                                _currentDevice.AmDevice.CurrentDeviceInfo.DeviceTag, now),
                            Content = csvFormatted.ToArray()
                        }
                    });
            }
        }

        private async Task<AquaMasterPO> GeneratePo()
        {
            // The old object is disposed and cleared first, so the page shows nothing while the
            // new one is built.
            AquaMasterPo?.Dispose();
            AquaMasterPo = null;

            var aquaMasterPO = new AquaMasterPVPO(_messenger);
            // Waits in 100 ms steps until the process-values page is loaded.
            while (_currentDevice.PVPage == null)
            {
                await Task.Delay(100);
            }
            if (_currentDevice != null)
            {
                var securityVariable = _currentDevice.AmDevice.GetSecurityFeature();
                aquaMasterPO.Populate(_currentDevice.AmDevice, securityVariable, _currentDevice.PVPage.PageItemsGroups);
            }
            // A build that ran meanwhile has set an object that this one replaces, so it is released.
            AquaMasterPo?.Dispose();
            return aquaMasterPO;
        }
    }
}
