/*
 * Drives the test-mode panel of a shown main window against a running unit process, and checks
 * each command by the unit's log, the status label and what the panel reads back. Every test opens
 * the unit first and then the window through TestModeTests.OpenInTestMode. The nested usings
 * dispose them in reverse order, so the window closes before the unit process is stopped. Typing,
 * checking and clicking run on the shared UI thread, while the waits poll from the test thread, so
 * results that arrive later are awaited rather than read at once.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace velvitra.Tests
{
    /// <summary>
    /// Jobs 3 to 6: commands from the test-mode panel, checked by what the unit reports afterwards.
    /// </summary>
    public class CommandTests
    {
        static void WaitForResult(Window window, string result)
        {
            // Polls labelStatus until it equals result exactly. The timeout message quotes both
            // the wanted text and the status at that moment, so an unexpected "Request Error"
            // shows in the failure.
            window.WaitFor(() => window.Text("labelStatus") == result, "\"" + result + "\", status " + window.Text("labelStatus"));
        }

        static string PinBank(Window window)
        {
            // Flattens the pin bank list into one string: rows are joined by semicolons and each
            // row's subitem texts by commas, so one row reads "iccid,pin,status" and an empty bank
            // reads "". The whole walk runs in one UI call.
            return window.On(() => string.Join(";", window.Get<ListView>("listViewPinBank").Items.Cast<ListViewItem>().Select(i => string.Join(",", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)))));
        }

        [Fact]
        public void SetOutputsReachTheUnit()
        {
            using (Unit unit = new Unit())
            using (Window window = TestModeTests.OpenInTestMode())
            {
                window.Check("checkBoxDout1", true);
                window.Check("checkBoxDout3", true);
                window.Type("textBoxAout1", "2.5");
                window.Click("buttonSetOutputs");
                WaitForResult(window, "Request OK");
                // The test expects the 2.5 typed in the field to go out as 2500000, which is the
                // value times one million.
                Assert.Contains(":IO:AOUT1:VALUE 2500000", unit.Log);
                // Test mode asked again fills the panel anew from the unit.
                window.Type("textBoxAout1", "");
                window.Check("checkBoxDout1", false);
                // Asking for test mode again re-reads the unit. The wait for 2.5 passes only once
                // the emptied field is refilled, and the checkboxes must then match the unit, not
                // the last clicks.
                window.Click("buttonTestMode");
                window.WaitFor(() => window.Text("textBoxAout1") == "2.5", "outputs read back");
                Assert.Equal(new[] { true, false, true, false }, new[] { 1, 2, 3, 4 }.Select(n => window.On(() => window.Get<CheckBox>("checkBoxDout" + n).Checked)));
            }
        }

        [Fact]
        public void ConfigurationReachesTheUnit()
        {
            using (Unit unit = new Unit("--set iccid=8946222222222222222"))
            using (Window window = TestModeTests.OpenInTestMode())
            {
                // Server, a pin bank entry and the SIM lock with the current PIN.
                window.Type("textBoxPort", "6200");
                window.Type("textBoxAddress", "new.example.org");
                window.Type("textBoxPinBankIccid", "8946222222222222222");
                window.Type("textBoxPinBankPin", "1234");
                window.Click("buttonPinAdd");
                window.Check("checkBoxSimLock", true);
                window.Type("textBoxCurrentPin", "1234");
                window.Click("buttonSendConfig");
                WaitForResult(window, "Request OK");
                // After the send, the entry's third column becomes readPin, which the test takes
                // as the bank read back from the unit.
                window.WaitFor(() => PinBank(window) == "8946222222222222222,1234,readPin", "the pin bank read back, now " + PinBank(window));
                Assert.Equal("6200", window.Text("textBoxPort"));
                Assert.Equal("new.example.org", window.Text("textBoxAddress"));
                Assert.True(window.On(() => window.Get<CheckBox>("checkBoxSimLock").Checked));

                // A PIN change, then the SIM unlocked with the new PIN and the entry deleted.
                window.Check("checkBoxChangePin", true);
                window.Type("textBoxNewPin", "4321");
                window.Click("buttonSendConfig");
                WaitForResult(window, "Request OK");
                window.Check("checkBoxChangePin", false);
                window.Check("checkBoxSimLock", false);
                window.Type("textBoxCurrentPin", "4321");
                window.Type("textBoxNewPin", "");
                // The entry must be selected before the delete button. Deleting only marks it
                // deletePin locally, as the next assertion shows, and the row leaves the list once
                // the send succeeds.
                window.Do(f => window.Get<ListView>("listViewPinBank").Items[0].Selected = true);
                window.Click("buttonPinDelete");
                Assert.Equal("8946222222222222222,1234,deletePin", PinBank(window));
                window.Click("buttonSendConfig");
                WaitForResult(window, "Request OK");
                window.WaitFor(() => PinBank(window) == "" && !window.On(() => window.Get<CheckBox>("checkBoxSimLock").Checked), "the SIM unlocked and the pin bank empty");

                // A PUK with a new PIN, then the unit restarted.
                window.Type("textBoxCurrentPin", "");
                window.Type("textBoxPuk", "12345678");
                window.Type("textBoxNewPin", "1111");
                window.Check("checkBoxRestartAfter", true);
                window.Click("buttonSendConfig");
                WaitForResult(window, "Request OK");
                // The bootloader banner must appear twice in the unit log, once for the first
                // start and once for the restart that checkBoxRestartAfter asks for, and the state
                // must be TestMode again.
                window.WaitFor(() => Regex.Matches(unit.Log, "WELLANO LTE Bootloader").Count == 2 && window.Text("labelState") == "TestMode", "the restart after sending");
            }
        }

        [Fact]
        public void DefaultHomeServerIsRestoredAndReadBack()
        {
            // The unit starts with a non-default home server so that the restore is visible: the
            // port goes from 7000 to 5000 and the IREF row becomes 1.
            using (Unit unit = new Unit("--set hs_address=custom.test", "--set hs_port=7000", "--set hs_iref=9"))
            using (Window window = TestModeTests.OpenInTestMode())
            {
                Assert.Equal("7000", window.Text("textBoxPort"));
                window.Click("buttonDefaultHomeServer");
                WaitForResult(window, "Request OK");
                window.WaitFor(() => window.Text("textBoxPort") == "5000", "the default port");
                Assert.Equal("home.example.net", window.Text("textBoxAddress"));
                Assert.Equal("1", window.Info("listViewTestInfo", "Home server IREF"));
            }
        }

        [Fact]
        public void RestartRebootsTheUnitBackIntoTestMode()
        {
            using (Unit unit = new Unit())
            using (Window window = TestModeTests.OpenInTestMode())
            {
                window.Click("buttonRestart");
                WaitForResult(window, "Request OK");
                // Two "Starting in test-mode" lines mean one restart after the first start, and
                // the panel must still be visible afterwards.
                window.WaitFor(() => Regex.Matches(unit.Log, "Starting in test-mode").Count == 2 && window.Text("labelState") == "TestMode", "the unit back in test mode");
                Assert.True(window.Visible("panelTestMode"));
            }
        }

        [Fact]
        public void RefusedInputsAndRequestsAreToldToTheUser()
        {
            using (Unit unit = new Unit())
            using (Window window = TestModeTests.OpenInTestMode())
            {
                // A wrong current PIN: the unit's refusal reaches the user and uses up an attempt.
                window.Check("checkBoxSimLock", true);
                window.Type("textBoxCurrentPin", "9999");
                window.Click("buttonSendConfig");
                // The status text is compared whole, line break included.
                WaitForResult(window, "Failed to lock SIM, is PIN correct?\r\nNote: To many attempts will require PUK-code!");
                window.WaitFor(() => window.Info("listViewTestInfo", "Attempts left") == "2", "attempts left 2");

                // A port that is not a number, and a PIN change without the new PIN: nothing sent.
                window.Check("checkBoxSimLock", false);
                window.Type("textBoxCurrentPin", "");
                window.Type("textBoxPort", "port");
                window.Click("buttonSendConfig");
                // The input error shows in labelStatus at once, without a wait. The later
                // DoesNotContain check shows that neither refused request reached the unit.
                Assert.StartsWith("Error: \"port\" is not a valid value", window.Text("labelStatus"));
                window.Type("textBoxPort", "5001");
                window.Check("checkBoxChangePin", true);
                window.Click("buttonSendConfig");
                Assert.StartsWith("Error: a PIN change or a PUK needs the new PIN", window.Text("labelStatus"));
                Assert.DoesNotContain(":FS:HOMESERVER:PORT 5001", unit.Log);

                // A second request while the first is pending.
                window.Do(f => { window.Get<Button>("buttonSetOutputs").PerformClick(); window.Get<Button>("buttonSetOutputs").PerformClick(); });
                Assert.Equal("Another request is pending, try again", window.Text("labelStatus"));
                WaitForResult(window, "Request OK");
            }
        }
    }
}
