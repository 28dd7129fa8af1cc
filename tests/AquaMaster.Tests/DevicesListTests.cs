/*
 * Runs scripted sessions in a fresh Host and splits the output into the screens printed after each
 * step. One test checks the side-menu devices list: two read devices are renamed, filtered,
 * removed, added by hand and selected. The other checks that an instrument added with a user
 * password is read with that password and is cleared when removed.
 */
using System;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>The devices list in the side menu, and adding or editing an instrument.</summary>
    public class DevicesListTests
    {
        [Fact]
        public void TwoReadDevicesAreListedFilteredRenamedRemovedAndOneIsAddedByHand()
        {
            using (var host = new Host())
            {
                // The filter "pu" keeps "Pump" at s[9] but hides Aqm4_FT-101, so filtering ignores
                // case. Adding serial 40012346, one of the two read devices listed at s[4], still
                // leaves AddEditInstrumentPage showing at s[22].
                var s = Screens(host.Run("AgreedCommand", "tap", "tap 2", "Gpvm.ActionCommand DEVICELIST",
                    "Edit 2", "set DeviceName Pump", "Save", "Gpvm.ActionCommand DEVICELIST",
                    "set DeviceFilter pu", "set DeviceFilter", "Remove 1",
                    "Add device", "set DeviceName Manual", "set DeviceId 123", "Add", "Gpvm.ActionCommand DEVICELIST",
                    "Select 1", "Gpvm.ActionCommand DEVICELIST", "Add device", "set DeviceName Copy", "set DeviceId 40012346", "Add",
                    "back", "tap 2"));
                Assert.Contains("label: 40012345", s[4]);
                Assert.Contains("label: 40012346", s[4]);
                Assert.StartsWith("AddEditInstrumentPage", s[5]);
                Assert.Contains("label: Pump", s[8]);
                Assert.Contains("label: Aqm4_FT-101", s[8]);
                Assert.Contains("label: Pump", s[9]);
                Assert.DoesNotContain("label: Aqm4_FT-101", s[9]);
                Assert.Contains("label: Aqm4_FT-101", s[10]);
                Assert.DoesNotContain("label: Aqm4_FT-101", s[11]);
                Assert.Contains("label: Manual", s[16]);
                Assert.Contains("label: Pump", s[16]);
                Assert.StartsWith("ShellPage", s[17]);
                Assert.Contains("label: Manual", s[17]);
                Assert.StartsWith("AddEditInstrumentPage", s[22]);
                Assert.DoesNotContain("the app threw", string.Concat(s));
            }
        }

        [Fact]
        public void AnInstrumentAddedWithAUserPasswordIsReadWithItAndRemovingTheCurrentOneClearsIt()
        {
            using (var host = new Host())
            {
                // Index n is the screen after the n-th step: s[10] follows "tap", s[11] the list,
                // s[12] the "Remove 1", and s[13] the "back".
                var s = Screens(host.Run("key pw", "AgreedCommand", "Gpvm.ActionCommand DEVICELIST", "Add device",
                    "set DeviceName Tank", "set DeviceId 40012345", "set SelectedPasswordType UserPassword",
                    "set UserPasswordEntry pw", "Add", "tap", "Gpvm.ActionCommand DEVICELIST", "Remove 1", "back"));
                Assert.Contains("label: Flow rate", s[10]);
                Assert.DoesNotContain("did not accept the password", s[10]);
                Assert.Contains("label: 40012345", s[11]);
                Assert.DoesNotContain("label: 40012345", s[12]);
                Assert.StartsWith("ShellPage", s[13]);
                Assert.Contains("No device selecte", s[13]);
            }
        }

        /// <summary>The screens printed: [0] after the start, [n] after the n-th line.</summary>
        private static string[] Screens(string output)
        {
            // Splitting on the screen header leaves the text before the first header as the first
            // piece, which the range [1..] drops. If the output has no header, the result is an
            // empty array.
            return output.Split(new[] { "\n=== " }, StringSplitOptions.None)[1..];
        }
    }
}
