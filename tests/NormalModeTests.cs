/*
 * Checks that switching a running unit from test mode into normal mode shows the connection
 * details and two graded signal bars, and that test mode can be entered again. It also checks the
 * power and quality grading classes directly at each grade edge. The full-window test builds on
 * TestModeTests.OpenInTestMode, so a unit must already be running before normal mode is selected.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace velvitra.Tests
{
    /// <summary>
    /// Job 7: normal mode with the connection state and signal bars, and back to test mode.
    /// </summary>
    public class NormalModeTests
    {
        /// <summary>
        /// A bar's text and colour; the bars are the panels the normal-mode panel holds.
        /// </summary>
        static string Bar(Window window, int index)
        {
            // The read runs through On, and the result is a string such as "Good, -86.0dBm to
            // -85.0dBm Yellow": the first label's text, a space, then the picture box's
            // BackColor.Name.
            return window.On(() =>
            {
                // ElementAt counts only the Panel children, in Controls order, so index 0 is the
                // power bar and index 1 is the quality bar.
                Panel bar = window.Get<Panel>("panelNormalMode").Controls.OfType<Panel>().ElementAt(index);
                return bar.Controls.OfType<Label>().First().Text + " " + bar.Controls.OfType<PictureBox>().First().BackColor.Name;
            });
        }

        [Fact]
        public void NormalModeShowsGradedSignalAndTestModeComesBack()
        {
            // The unit starts with power index 55 and quality index 12. Both fall in the "Good"
            // band of the edge tables below, so both bars are expected to be yellow.
            using (Unit unit = new Unit("--set rsrp=55", "--set rsrq=12"))
            using (Window window = TestModeTests.OpenInTestMode())
            {
                window.Click("buttonNormalMode");
                // The wait also requires Registered to be "Yes", because the panel can become
                // visible before the connection rows are filled in.
                window.WaitFor(() => window.Visible("panelNormalMode") && window.Info("listViewNormalInfo", "Registered") == "Yes", "the normal-mode panel");
                Assert.Contains("Sending 0 to set Normal-mode", window.Text("textBoxDebug"));
                Assert.Equal("NormalMode", window.Text("labelState"));
                Assert.Equal("Yes", window.Info("listViewNormalInfo", "Server connected"));
                Assert.Equal("100.64.0.17", window.Info("listViewNormalInfo", "IP address"));
                Assert.Equal("home.example.net:5000", window.Info("listViewNormalInfo", "Home server"));
                // This expected interval for power index 55 is also what the Image-free table
                // below does not cover; only the grade and colour follow from it.
                Assert.Equal("Good, -86.0dBm to -85.0dBm Yellow", Bar(window, 0));
                Assert.Equal("Good, -14.0dB to -13.5dB Yellow", Bar(window, 1));

                window.Click("buttonTestMode");
                window.WaitFor(() => window.Visible("panelTestMode") && window.Text("labelState") == "TestMode", "the test-mode panel again");
            }
        }

        [Fact]
        public void SignalPowerGradesAtItsEdges()
        {
            // index, grade, colour, bar value
            var cases = new (uint, string, Color, int)[] {
                (97, "Excellent", Color.Green, 100), (61, "Excellent", Color.Green, 66), (60, "Good", Color.Yellow, 65), (52, "Good", Color.Yellow, 58),
                (51, "Fair to Poor", Color.Orange, 57), (42, "Fair to Poor", Color.Orange, 48), (41, "No signal", Color.Red, 48), (0, "No signal", Color.Red, 10),
                (98, "Unknown", Color.Black, 0) };
            // Each case runs on a fresh SignalPower, so no parsed value carries over from the
            // previous index.
            foreach (var (index, grade, color, value) in cases)
            {
                SignalPower power = new SignalPower();
                power.parse(index);
                // The index is included in both tuples so that a failure report names the index
                // that broke. The pairs 61/60, 52/51 and 42/41 sit on either side of each grade
                // edge. Indexes 42 and 41 both give a bar value of 48 even though the grade
                // changes. Index 0 still gives a bar value of 10, and only the out-of-range index
                // 98 gives 0, with black.
                Assert.Equal((index, grade, color, value), (index, power.asGrade(), power.asColor(), power.as_0to100()));
            }
            SignalPower unknown = new SignalPower();
            unknown.parse(98);
            Assert.Equal("Unknown", unknown.asInterval());
        }

        [Fact]
        public void SignalQualityGradesAtItsEdges()
        {
            var cases = new (uint, string, Color, int)[] {
                (34, "Excellent", Color.Green, 100), (20, "Excellent", Color.Green, 62), (19, "Good", Color.Yellow, 60), (11, "Good", Color.Yellow, 39),
                (10, "Fair to Poor", Color.Orange, 36), (1, "Fair to Poor", Color.Orange, 12), (0, "No signal", Color.Red, 10), (35, "Unknown", Color.Black, 0) };
            // The quality table has no upper bar case between 20 and 34; 34 reaches 100 and 35 is
            // the first "Unknown".
            foreach (var (index, grade, color, value) in cases)
            {
                SignalQuality quality = new SignalQuality();
                quality.parse(index);
                Assert.Equal((index, grade, color, value), (index, quality.asGrade(), quality.asColor(), quality.as_0to100()));
            }
            SignalQuality unknown = new SignalQuality();
            unknown.parse(35);
            Assert.Equal("Unknown", unknown.asInterval());
        }
    }
}
