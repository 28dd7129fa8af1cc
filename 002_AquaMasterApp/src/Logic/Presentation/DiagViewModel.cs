/*
 * A diagnostics screen's view model that builds an AquaMasterPO from the current device's
 * diagnostic page and exposes HasAnyDiagnosticInfo for the view. A build runs when the view
 * appears and none exists yet, or whenever a CurrentDeviceChangedEvent arrives. GeneratePo polls
 * until the diagnostic page exists, and previous objects are disposed before being replaced. While
 * the view is visible, a share-button subscription mails the diagnostic values as a CSV
 * attachment. That subscription is created in OnViewAppearing and disposed in OnViewDisappearing,
 * so the two calls must come in pairs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using AquaMaster.App.Logic.Parts;
using AquaMaster.App.POs;
using AquaMaster.App.UI;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Events.Application;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Ams.StateMachine;
using AquaMaster.Core.Services;

namespace AquaMaster.App.Logic.Presentation
{
    public class DiagViewModel : AmViewModel
    {
        private readonly ICurrentDevice _currentDevice;
        private readonly IMvxMessenger _messenger;
        private readonly IMailService _mailService;
        /// <summary>
        /// Kept in a field so the subscription stays alive as long as the view model.
        /// </summary>
        private MvxSubscriptionToken _currentDeviceChangedToken;
        /// <summary>
        /// Replaced on every appearing and disposed on every disappearing.
        /// </summary>
        private MvxSubscriptionToken _navShareButtonClickedToken;
        private AquaMasterPO _aquaMasterPo;

        public AquaMasterPO AquaMasterPo
        {
            get { return _aquaMasterPo; }
            set
            {
                // Raises a change on every assignment. HasAnyDiagnosticInfo is not notified here,
                // so callers raise it themselves after assigning.
                _aquaMasterPo = value;
                RaisePropertyChanged(() => AquaMasterPo);
            }
        }

        public DiagViewModel(FooterPartViewModel fpvm, ICurrentDevice currentDevice, IMvxMessenger messenger, IMailService mailService)
        {
            _currentDevice = currentDevice;
            _messenger = messenger;
            _mailService = mailService;

            _currentDeviceChangedToken = _messenger.Subscribe<CurrentDeviceChangedEvent>(async (evt) =>
            {
                AquaMasterPo = await GeneratePo();
                RaisePropertyChanged(() => HasAnyDiagnosticInfo);
            });
            Fpvm = fpvm;
        }

        public FooterPartViewModel Fpvm { get; private set; }

        private async Task<AquaMasterPO> GeneratePo()
        {
            // Releasing and clearing the current object first makes HasAnyDiagnosticInfo read
            // false while the rebuild waits.
            AquaMasterPo?.Dispose();
            AquaMasterPo = null;
            AquaMasterPO po = new AquaMasterPO(_messenger);
            // Polls every 100 ms with no timeout, so the build never completes if the diagnostic
            // page is never set.
            while (_currentDevice.DiagnosticPage == null)
            {
                await Task.Delay(100);
            }
            if (_currentDevice != null)
            {
                // The device's security feature value is passed with the page's item groups so
                // that Populate can build the categories.
                DeviceValue userLevel = _currentDevice.AmDevice.GetSecurityFeature();
                po.Populate(_currentDevice.AmDevice, userLevel, _currentDevice.DiagnosticPage.PageItemsGroups);
            }
            // A build that ran meanwhile has set an object that this one replaces, so it is released.
            AquaMasterPo?.Dispose();
            return po;
        }

        public bool HasAnyDiagnosticInfo
        {
            get
            {
                if (AquaMasterPo == null) return false;
                // True when at least one item in any category is available and has a value. It is
                // false when there are no categories or items.
                return AquaMasterPo.Categories.SelectMany(x => x.Items).Any(x => x.IsAvailableAndWithValue);
            }
        }
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            _navShareButtonClickedToken = _messenger.Subscribe<NavShareButtonClickedEvent>(NavShareClickedHandler);

            // Builds only when a page already exists and nothing has been built yet. Otherwise the
            // device-changed handler does the work.
            if (_currentDevice.DiagnosticPage != null && _aquaMasterPo == null)
            {
                // Runs as a fire-and-forget thread-pool task, so the property notifications are
                // raised from that thread.
                Task.Run(async () =>
                {
                    AquaMasterPo = await GeneratePo();
                    RaisePropertyChanged(() => HasAnyDiagnosticInfo);
                });
            }
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            // Ending the subscription here means share clicks are not handled while the view is
            // hidden.
            _navShareButtonClickedToken.Dispose();
        }

        private async void NavShareClickedHandler(NavShareButtonClickedEvent obj)
        {
            // A click before any object has been built does nothing.
            if (AquaMasterPo != null)
            {
                var list = new List<string>();
                foreach (Category category in AquaMasterPo.Categories)
                {
                    // One line per item with a value and non-empty text, e.g. "Flow Rate" becomes
                    // "Flow_Rate = <value>" ending in CRLF.
                    list.AddRange(category.Items.Where(categoryItem => categoryItem.Value != null && !string.IsNullOrEmpty(categoryItem.ValueText)).Select(categoryItem => $"{categoryItem.Title.Replace(" ", "_")} = {categoryItem.ValueText}\r\n"));
                }
                var date = DateTime.Now.ToString("yyyy-MM-dd");
                // The date defaults to today and is replaced by the device's last access date when
                // one exists, both as yyyy-MM-dd. With tag "P1", the attachment is named
                // "Diagnostic Values -<P1_" plus the date plus ">.csv".
                if (_currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess != null) date = _currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess.Value.ToString("yyyy-MM-dd");
                await _mailService.ComposeEmail(String.Empty, String.Empty, $"{"Share.DiagTitle".Translate()} - <{_currentDevice.AmDevice.CurrentDeviceInfo.DeviceTag}_{date}>", "Share.DiagMessage".Translate(), false, new List<EmailAttachment>
                {
                    new EmailAttachment()
                    {
                         // Each entry is one line that already ends in CRLF, so the attachment
                         // content is the list joined as-is.
                         ContentType = "text/csv",
                         FileName = $"Diagnostic Values -<{_currentDevice.AmDevice.CurrentDeviceInfo.DeviceTag}_{date}>.csv",
                         Content = list.ToArray()
                    }
                });
            }
        }
    }
}
