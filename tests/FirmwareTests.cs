/*
 * Builds firmware bundles as temporary zips, loads them through the form's openBundle and sends
 * them. Each send is checked through the firmware log, the status label, the progress bar's text
 * and the unit's log. Inf writes the KEY=VALUE lines that bundlehandler parses, so a test can
 * chain infs through NEXT or leave keys out. Sends are awaited by polling, with a longer limit for
 * the full bundle. Several tests then reopen test mode to read the versions the unit now reports.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace velvitra.Tests
{
    /// <summary>
    /// Jobs 8, 9 and 11: firmware bundles sent through the unit's shell.
    /// </summary>
    public class FirmwareTests
    {
        /// <summary>
        /// A bundle zip of name, content pairs.
        /// </summary>
        internal static string Bundle(params string[] entries)
        {
            // A fresh GUID in the name keeps bundles from different calls apart. The files stay in
            // the temp folder.
            string path = Path.Combine(Path.GetTempPath(), "gsetools-bundle-" + Guid.NewGuid().ToString("N") + ".zip");
            using (ZipFile zip = new ZipFile())
            {
                // Arguments come in pairs of entry name and text, so an odd count throws on the
                // missing text.
                for (int i = 0; i < entries.Length; i += 2)
                    zip.AddEntry(entries[i], Encoding.UTF8.GetBytes(entries[i + 1]));
                zip.Save(path);
            }
            return path;
        }

        static string Inf(int type, string version, string file, string next = null)
        {
            // Lines end in CRLF. bundlehandler trims each value, so the carriage return never
            // reaches TYPE, VERSION, FILE or NEXT.
            return $"TYPE={type}\r\nVERSION={version}\r\nFILE={file}\r\n" + (next == null ? "" : $"NEXT={next}\r\n");
        }

        static string Bar(Window window)
        {
            // Reads the first Label in the first Panel of panelFirmware as the progress bar's
            // text, which says Done when a send finishes.
            return window.On(() => window.Get<Panel>("panelFirmware").Controls.OfType<Panel>().First().Controls.OfType<Label>().First().Text);
        }

        static Window OpenFirmwarePanel()
        {
            Window window = new Window();
            window.Click("buttonFirmware");
            // Waiting for a non-empty device label makes sure the unit's info is shown before a
            // bundle is opened.
            window.WaitFor(() => window.Visible("panelFirmware") && window.Text("labelFirmwareDevice") != "", "the firmware panel");
            return window;
        }

        static void Send(Window window, string bundle, string result)
        {
            window.Do(f => f.openBundle(bundle));
            window.Click("buttonSendBundle");
            // The timeout message carries the firmware log, which holds the step where the send
            // stopped.
            window.WaitFor(() => window.Text("labelStatus") == result, result + ", log: " + window.Text("textBoxFirmwareLog"));
        }

        [Fact]
        public void BundleUpdatesTheUnitsVersions()
        {
            // modem1.inf names modem2.inf as NEXT, so bundlehandler has only two roots. Yet the
            // list view must show three rows and the unit must get all three files, the last being
            // modem2's 117 bytes.
            string bundle = Bundle("mcu.inf", Inf(1, "1.30", "mcu.bin"), "mcu.bin", new string('m', 300),
                "modem1.inf", Inf(3, "02.000_01.002.04_05", "modem1.bin", "modem2.inf"), "modem1.bin", new string('a', 500),
                "modem2.inf", Inf(3, "02.000_01.002.04_06", "modem2.bin"), "modem2.bin", new string('b', 117));
            using (Unit unit = new Unit())
            using (Window window = OpenFirmwarePanel())
            {
                window.Do(f => f.openBundle(bundle));
                Assert.Equal(3, window.On(() => window.Get<ListView>("listViewBundle").Items.Count));
                Assert.Equal("FILETYPE_EXS62W_FIRMWARE", window.On(() => window.Get<ListView>("listViewBundle").Items[1].SubItems[1].Text));
                window.Click("buttonSendBundle");
                // This wait allows 90 seconds instead of the default 40, for three uploads.
                window.WaitFor(() => Bar(window) == "Done", "Done on the bar, log: " + window.Text("textBoxFirmwareLog"), 90);
                string log = window.Text("textBoxFirmwareLog");
                // Splitting on the phrase gives one more piece than its count, so 4 pieces mean
                // exactly 3 sends.
                Assert.Equal(3, log.Split(new[] { "File Successfully sent" }, StringSplitOptions.None).Length - 1);
                Assert.Contains("uShell: Ready", log);
                Assert.Contains("upload: 117 data bytes of type 3, version 02.000_01.002.04_06", unit.Log);

                window.Click("buttonTestMode");
                window.WaitFor(() => window.Visible("panelTestMode") && window.Info("listViewTestInfo", "MCU firmware") == "1.30", "the new MCU version");
                Assert.Equal("02.000_01.002.04_06", window.Info("listViewTestInfo", "Modem firmware"));
            }
        }

        [Fact]
        public void AbortStopsARunningUpload()
        {
            // 400000 bytes keep the data upload running long enough for the abort click to land
            // during "Sending data...".
            string bundle = Bundle("mcu.inf", Inf(1, "1.30", "mcu.bin"), "mcu.bin", new string('m', 400000));
            using (Unit unit = new Unit())
            using (Window window = OpenFirmwarePanel())
            {
                window.Do(f => f.openBundle(bundle));
                window.Click("buttonSendBundle");
                window.WaitFor(() => window.Text("textBoxFirmwareLog").Contains("Sending data..."), "the data upload");
                window.Click("buttonAbort");
                window.WaitFor(() => window.Text("labelStatus") == "Request Error", "the aborted request");
                Assert.Contains("Aborted by user", window.Text("textBoxFirmwareLog"));
                // The unit's log must show no type 1 upload, and MCU firmware must still read 1.20
                // once the unit is back in test mode.
                Assert.DoesNotContain("data bytes of type 1", unit.Log);
                window.WaitFor(() => window.Text("labelState") == "TestMode" && window.Text("labelFirmwareDevice").Contains("MCU firmware 1.20"), "the unit back, unchanged");
            }
        }

        [Fact]
        public void VersionRulesDecideBeforeAnythingIsSent()
        {
            using (Unit unit = new Unit())
            using (Window window = OpenFirmwarePanel())
            {
                // The unit reports MCU firmware 1.20, so "1.2" counts as equal and nothing is
                // sent, while "1.15" counts as older and aborts.
                Send(window, Bundle("mcu.inf", Inf(1, "1.2", "mcu.bin"), "mcu.bin", "x"), "Request OK");
                Assert.Contains("Done! No need to update", window.Text("textBoxFirmwareLog"));
                Send(window, Bundle("mcu.inf", Inf(1, "1.15", "mcu.bin"), "mcu.bin", "x"), "Request Error");
                Assert.Contains("Aborting - Installed MCU firmware is newer then file in bundle", window.Text("textBoxFirmwareLog"));
                // A higher software version does not outweigh a lower modem revision.
                Send(window, Bundle("modem.inf", Inf(3, "01.000_01.002.03_09", "modem.bin"), "modem.bin", "x"), "Request Error");
                Assert.Contains("Aborting - Installed Modem firmware is newer then file in bundle", window.Text("textBoxFirmwareLog"));
                Send(window, Bundle("modem.inf", Inf(3, "02.000_01.002.03_05", "modem.bin"), "modem.bin", "x"), "Request OK");
                Assert.Contains("Done! No need to update", window.Text("textBoxFirmwareLog"));
                // "2.0" lacks the underscore-separated parts of a modem version and is refused
                // before any comparison.
                Send(window, Bundle("modem.inf", Inf(3, "2.0", "modem.bin"), "modem.bin", "x"), "Request Error");
                Assert.Contains("Aborting - Invalid modem firwmare version", window.Text("textBoxFirmwareLog"));
                Send(window, Bundle("other.inf", Inf(7, "1.0", "other.bin"), "other.bin", "x"), "Request Error");
                Assert.Contains("Aborting - Unknown file type in bundle", window.Text("textBoxFirmwareLog"));
                Send(window, Bundle("readme.txt", "no inf"), "Request Error");
                Assert.Contains("Error - No files to update", window.Text("textBoxFirmwareLog"));
                // None of the seven bundles may reach the unit's upload command, whatever their
                // outcome.
                Assert.DoesNotContain(":FILE:UPLOAD", unit.Log);
            }
        }

        [Fact]
        public void BundleReaderChainsInfsAndRefusesBrokenBundles()
        {
            bundlehandler chained = new bundlehandler(Bundle("b.inf", Inf(3, "1", "b.bin"), "b.bin", "bb", "a.inf", Inf(3, "1", "a.bin", "b.inf"), "a.bin", "aa"));
            // b.inf is zipped first but a.inf names it as NEXT, so only a.inf is a root and b.inf
            // hangs off it.
            Assert.Equal("a.bin", chained.inffileList.Single().filename);
            Assert.Equal("b.bin", chained.inffileList[0].nextInfFile.filename);
            Assert.Equal("bb", Encoding.UTF8.GetString(chained.inffileList[0].nextInfFile.filedata));
            // infdata keeps the inf's raw bytes, CRLFs included, not the parsed keys.
            Assert.Equal(Inf(3, "1", "a.bin", "b.inf"), Encoding.UTF8.GetString(chained.inffileList[0].infdata));

            // The three broken bundles have a FILE that is not in the zip, no TYPE key, and a NEXT
            // naming an absent inf.
            Assert.Throws<InvalidDataException>(() => new bundlehandler(Bundle("a.inf", Inf(1, "1", "missing.bin"))));
            Assert.Throws<InvalidDataException>(() => new bundlehandler(Bundle("a.inf", "VERSION=1\r\nFILE=a.bin", "a.bin", "x")));
            Assert.Throws<InvalidDataException>(() => new bundlehandler(Bundle("a.inf", Inf(1, "1", "a.bin", "gone.inf"), "a.bin", "x")));
            using (Window window = new Window())
            {
                // GetTempFileName creates an empty file, which is not a zip. Opening it must show
                // an error and leave the list empty.
                string notZip = Path.GetTempFileName();
                window.Do(f => f.openBundle(notZip));
                Assert.StartsWith("Error: ", window.Text("labelStatus"));
                Assert.Equal(0, window.On(() => window.Get<ListView>("listViewBundle").Items.Count));
            }
        }

        [Fact]
        public void RescueModeUnitShowsItsInfoAndTakesABundle()
        {
            // The unit starts in rescue mode with serial 808. Here the RescueMode state is awaited
            // before the firmware button is clicked.
            using (Unit unit = new Unit("--rescue", "--set serial=808"))
            using (Window window = new Window())
            {
                window.WaitForState("RescueMode");
                window.Click("buttonFirmware");
                window.WaitFor(() => window.Visible("panelFirmware") && window.Text("labelFirmwareDevice").StartsWith("RescueMode: serial 808"), "the rescue unit's info");
                Assert.Contains("MCU firmware 1.20", window.Text("labelFirmwareDevice"));
                Send(window, Bundle("mcu.inf", Inf(1, "1.21", "mcu.bin"), "mcu.bin", "firmware"), "Request OK");
                Assert.Equal("Done", Bar(window));
                window.Click("buttonTestMode");
                // After the update the unit has left rescue mode, and test mode reports 1.21.
                window.WaitFor(() => window.Visible("panelTestMode") && window.Info("listViewTestInfo", "MCU firmware") == "1.21", "the unit out of rescue mode with the new firmware");
            }
        }
    }
}
