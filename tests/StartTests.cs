/*
 * Opens the window with no unit present and checks the starting screen: the Disconnected state,
 * the home panel shown instead of test mode, a device picture, and the worker's start message.
 */
using Xunit;

namespace velvitra.Tests
{
    public class StartTests
    {
        [Fact]
        public void WindowOpensOnHomePanelAndShowsDisconnectedWithoutUnit()
        {
            using (Window window = new Window())
            {
                // Waiting for the state first gives the worker time to try and fail to find a unit
                // before the panels are checked.
                window.WaitForState("Disconnected");
                Assert.True(window.Visible("panelHome"));
                Assert.False(window.Visible("panelTestMode"));
                Assert.NotNull(window.Get<System.Windows.Forms.PictureBox>("pictureBoxDevice").Image);
                Assert.Contains("Worker thread started", window.Text("textBoxDebug"));
            }
        }
    }
}
