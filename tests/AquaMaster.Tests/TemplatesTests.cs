/*
 * Checks configuration templates across three runs on one data folder. The first run saves
 * templates from a pending Flow edit. The second renames one template and removes another. The
 * third loads templates back and checks that their values come back as pending edits.
 */
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Configuration templates: save, list, rename, remove, apply.</summary>
    public class TemplatesTests
    {
        [Fact]
        public void SavedTemplatesSurviveARestartAreRenamedRemovedAndApplyAsPendingEdits()
        {
            using (var host = new Host())
            {
                // Flow range maximum is edited to 45 and saved as a pending edit. It is saved as a
                // template three times, which names the templates _0, _1 and _2, and then Clear
                // drops the pending edit.
                var saved = host.Run("AgreedCommand", "tap", "NavigateCommand 1", "Flow", "ic_edit 2", "set entry 45", "ic_save",
                    "Gpvm.ActionCommand SHOW_MENU", "Save as template", "Gpvm.ActionCommand SHOW_MENU", "Save as template",
                    "Gpvm.ActionCommand SHOW_MENU", "Save as template", "Gpvm.ActionCommand SHOW_MENU", "Clear", "Flow");
                Assert.Contains("label: The template Aqm4_FT-101_1 has been saved.", saved);
                // After Clear, Flow shows only the current value 30.00 and no pending value.
                Assert.Contains("label: Flow range maximum\n  label: 30.00\n  label: Damping", Host.LastScreen(saved));

                // Template 1 is renamed to "Plant A" and template 0 is removed, which leaves
                // "Plant A" and _2.
                var managed = host.Run("Gpvm.ActionCommand DEVICELIST", "TemplatesListNavigationCommand",
                    "set SelectedTemplate 1", "set entry Plant A", "SaveTemplateCommand", "set SelectedTemplate 0", "RemoveTemplateCommand");
                Assert.Contains("#0\n    label: Aqm4_FT-101_0\n  #1\n    label: Aqm4_FT-101_1\n", managed);
                Assert.Contains("#0\n    label: Plant A\n  #1\n    label: Aqm4_FT-101_2\n  commands:", Host.LastScreen(managed));

                var applied = host.Run("NavigateCommand 1", "Gpvm.ActionCommand SHOW_MENU", "Load from template", "Plant A",
                    "Gpvm.ActionCommand SHOW_MENU", "Save as template", "Gpvm.ActionCommand SHOW_MENU", "Load from template", "Aqm4_FT-101_2", "Flow");
                // Saving again after loading "Plant A" adds _3, and it shows up among the choices
                // of the second load.
                Assert.Contains("answer with one of: Plant A | Aqm4_FT-101_2 | Aqm4_FT-101_3", applied);
                Assert.DoesNotContain("the app threw", applied);
                // Loading _2 brings back 45.00 as a pending value under the current 30.00.
                Assert.Contains("label: Flow range maximum\n  label: 30.00\n  label: 45.00\n  label: Damping", Host.LastScreen(applied));
            }
        }
    }
}
