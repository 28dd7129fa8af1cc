/*
 * Checks, against the shared in-process container, that the default DDF includes AquaMaster4. It
 * also checks that a hand-built device with six values gives the PV, configuration and diagnostic
 * page objects the texts they show. Finally it checks that the byte converter turns each DDF type
 * into text and, except for BITS, back into the same bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using AquaMaster.App.Helpers;
using AquaMaster.App.POs;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DDFDevicesService;
using Autofac;
using MvvmCross.Plugins.Messenger;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>The device model, the default DDF, the value converter.</summary>
    [Collection("InProcess")]
    public class DeviceModelTests
    {
        private readonly IContainer _container;
        private readonly PhoneFixture _phone;

        public DeviceModelTests(PhoneFixture phone)
        {
            _container = phone.Container;
            _phone = phone;
        }

        [Fact]
        public void DefaultDdfGivesTheCurrentDeviceThePagesTheViewModelsShow()
        {
            // Setting the current culture makes numbers format with a dot, as in 12.50. The
            // setting stays in place for any later code that runs on this thread.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Contains(_container.Resolve<IDDFDevicesService>().GetAllDevices(), d => d.DeviceTypeName == "AquaMaster4");
            // The device type matches the DDF name checked above, which lets the current device
            // find its pages.
            var device = new AmDevice { CurrentDeviceInfo = { Id = Guid.NewGuid(), DeviceType = "AquaMaster4" } };
            device.CurrentValues.AddRange(new[]
            {
                Value(0, 10, 0x02), // security: the Logger bit only, "Service" groups stay locked
                Value(0, 5, Encoding.ASCII.GetBytes("FT-101")),
                Value(1, 1, BitConverter.GetBytes(12.5f)),
                Value(1, 2, 2),     // FlowUnit: l/min
                Value(1, 3, 1),     // FlowStatus: Warning
                Value(20, 1, 0x04), // DiagnosticFlags: bit 2, flow above range
            });
            var current = _container.Resolve<ICurrentDevice>();
            _phone.Run(() => current.AssignCurrentDevice(device));
            var messenger = _container.Resolve<IMvxMessenger>();
            var security = device.GetSecurityFeature();

            var pv = new AquaMasterPVPO(messenger);
            // The first PV item combines three values from subsystem 1. The float at index 1 is
            // 12.5f, the unit at index 2 gives l/min, and the status at index 3 gives Warning,
            // producing "12.50 l/min" and "Warning".
            pv.Populate(device, security, current.PVPage.PageItemsGroups);
            var flow = pv.Categories[0].Items[0];
            Assert.Equal(("Flow", "12.50 l/min", "Warning"), (pv.Categories[0].Title, flow.ValueWithUnitsText, flow.StatusText));

            var config = new AquaMasterPO(messenger);
            config.Populate(device, security, current.ConfigPage.PageItemsGroups);
            // The configuration page shows one category fewer than its groups, because only the
            // Logger security bit is set.
            Assert.Equal(current.ConfigPage.PageItemsGroups.Count - 1, config.Categories.Count);
            var items = config.Categories.SelectMany(c => c.Items).ToDictionary(i => i.Value.Name);
            Assert.Equal(("FT-101", "l/min"), (items["Tag"].ValueText, items["FlowUnit"].ValueText));
            // ToDictionary throws if two items share a name. FlowUnit byte 2 picks the entry at
            // index 2 of this list, l/min, which matches the ValueText checked above.
            Assert.Equal(new[] { "m³/h", "l/s", "l/min", "gpm" }, items["FlowUnit"].PossibleValues.Select(v => v.ToString()));

            var diag = new AquaMasterPO(messenger);
            diag.Populate(device, security, current.DiagnosticPage.PageItemsGroups);
            // Of the six diagnostic items, only the third gets an image name; all the others give
            // empty text.
            Assert.Equal(new[] { "", "", "namur_out_of_spec.png", "", "", "" }, diag.Categories.Single().Items.Select(i => i.ValueText));
        }

        [Theory]
        [InlineData("Byte", "FE", "254")]
        [InlineData("Int8", "FB", "-5")]
        [InlineData("Int16", "F1-FF", "-15")]
        [InlineData("Int32", "FE-FF-FF-FF", "-2")]
        [InlineData("Float", "00-00-48-41", "12.50")]
        [InlineData("DATE_TIME", "00-10-5E-5F", "48d857e0441d8000")] // 2020-09-13 12:26:40 UTC as DateTime.ToBinary
        [InlineData("ASCII12", "46-54-2D-31-30-31", "FT-101")]
        [InlineData("BITS", "05", "1")] // bit 2
        public void ValueConverterTurnsEachDdfTypeToTextAndBack(string type, string bytes, string text)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var value = bytes.FromHexToString();
            // Float 00-00-48-41 is 12.5f in little-endian order. For BITS the byte passed is 2,
            // and bit 2 of 0x05 (0000 0101) is set, so the text is "1".
            Assert.Equal(text, AquaMasterByteArrayValueConverter.BytesToString(value, type, type == "BITS" ? (byte)2 : (byte)100, 2));
            // A bit is written into the stored bytes by DeviceEventsDealer, not by the converter.
            if (type != "BITS")
                Assert.Equal(bytes, BitConverter.ToString(AquaMasterByteArrayValueConverter.StringToBytes(text, type)));
        }

        /// <summary>
        /// Because of params, callers can pass either single bytes or a whole array, such as
        /// BitConverter.GetBytes(12.5f).
        /// </summary>
        private static DeviceValue Value(byte subsys, byte index, params byte[] value)
        {
            return new DeviceValue { SubSysIndex = subsys, DataObjectIndex = index, Value = value, ExpectResponse = true };
        }
    }
}
