/*
 * Reads a running unit in test mode and checks every row of the test-mode panel, including the
 * RS485 test line. It also checks that a power cycle produces the boot states in order, and that
 * losing the unit returns the window to the home panel. OpenInTestMode is shared with the
 * normal-mode and upgrade tests as their starting point.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace velvitra.Tests
{
    /// <summary>
    /// Job 2: the unit read in test mode into the test-mode panel.
    /// </summary>
    public class TestModeTests
    {
        /// <summary>
        /// Opens the window on a running unit and waits for the test-mode panel.
        /// </summary>
        internal static Window OpenInTestMode()
        {
            Window window = new Window();
            window.Click("buttonTestMode");
            // The IMEI row is used as the sign that a read has filled the list, since the panel
            // alone can appear before any rows exist.
            window.WaitFor(() => window.Visible("panelTestMode") && window.Info("listViewTestInfo", "IMEI") != null, "the test-mode panel");
            return window;
        }

        [Fact]
        public void UnitIsReadIntoTestModePanel()
        {
            // Each --set gives the unit one value. The expected rows below without a matching
            // --set (firmware versions, APN, DIN1 and so on) are checked against what the unit
            // reports without one.
            using (Unit unit = new Unit("--set imei=351234567890123", "--set serial=4711", "--set hw=5", "--set iccid=8946111111111111111", "--set imsi=240019999999999",
                "--set ain1=3.25", "--set ain2_setting=AMP", "--set din2=1", "--set din2_freq=12.5", "--set din2_pulses=99", "--set hs_address=server.test", "--set hs_port=6100"))
            using (Window window = OpenInTestMode())
            {
                Assert.Equal("TestMode", window.Text("labelState"));
                Dictionary<string, string> expected = new Dictionary<string, string>
                {
                    ["IMEI"] = "351234567890123", ["Serial number"] = "4711", ["HW version"] = "5", ["Device type"] = "1",
                    ["MCU firmware"] = "1.20", ["MCU bootloader"] = "1.05", ["Modem firmware"] = "02.000_01.002.03_05", ["Modem bootloader"] = "1.300",
                    ["Home server IREF"] = "1", ["APN"] = "internet", ["SIM selection"] = "Internal", ["SIM status"] = "1 READY",
                    ["ICCID"] = "8946111111111111111", ["Attempts left"] = "3", ["IMSI"] = "240019999999999",
                    ["AIN1"] = "3.250, VOLT", ["AIN2"] = "0.750, not VOLT", ["DIN1"] = "1, 50.000 Hz, 1200 pulses", ["DIN2"] = "1, 12.500 Hz, 99 pulses",
                };
                // Only the listed keys are checked, so extra rows in the list view do not fail the
                // test.
                foreach (KeyValuePair<string, string> row in expected)
                    Assert.Equal(row.Value, window.Info("listViewTestInfo", row.Key));
                Assert.Equal("server.test", window.Text("textBoxAddress"));
                Assert.Equal("6100", window.Text("textBoxPort"));
                Assert.Equal("0", window.Text("textBoxAout1"));
                Assert.False(window.Get<System.Windows.Forms.CheckBox>("checkBoxSimLock").Checked);
                // This waits on the unit's own log rather than the window. The serial number 4711
                // set above must appear in the transmitted test line.
                window.WaitFor(() => unit.Log.Contains(":RS485:TRANSMIT") && unit.Log.Contains("TESTING RS485-PORT, SN=4711"), "the RS485 test line");
            }
        }

        [Fact]
        public void BootBannersBecomeStatesAndLosingTheUnitBringsHomeBack()
        {
            // No using block is used here because the unit is disposed partway through, to
            // simulate it disappearing.
            Unit unit = new Unit();
            using (Window window = OpenInTestMode())
            {
                List<deviceState> states = new List<deviceState>();
                // The handler is attached through Do and the list is only read inside On, so the
                // test and the window never touch the list in any other way.
                window.Do(f => f.m_DelegateDeviceStatusChanged += d => states.Add(d.state));
                unit.PowerCycle();
                // The wait ends once a firmware start has been seen and the latest state is
                // TestMode again, meaning the whole reboot has been observed.
                window.WaitFor(() => window.On(() => states.Contains(deviceState.StartingFirmware) && states.Last() == deviceState.TestMode), "a new boot into test mode");
                List<deviceState> order = window.On(() => states.Distinct().ToList());
                // Distinct keeps each state where it first appeared. IndexOf returns -1 for a
                // missing state, which fails the check that all indexes are non-negative. The
                // sorted comparison then requires the boot states to appear in this order.
                int[] at = new[] { deviceState.StartingBootloader, deviceState.TestModeSelection, deviceState.TestModeSelected, deviceState.StartingFirmware }
                    .Select(s => order.IndexOf(s)).ToArray();
                Assert.True(at.All(i => i >= 0) && at.SequenceEqual(at.OrderBy(i => i)), "boot states in order: " + string.Join(", ", order));
                Assert.True(window.Visible("panelTestMode"));

                // Disposing the unit mid-test stands for the unit being unplugged; the window must
                // then fall back to Disconnected and the home panel.
                unit.Dispose();
                window.WaitForState("Disconnected");
                Assert.True(window.Visible("panelHome"));
                Assert.False(window.Visible("panelTestMode"));
            }
        }
    }
}
