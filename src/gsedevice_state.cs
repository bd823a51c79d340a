/*
 * Tracks what the device is doing and which GUI panel should show. deviceState names the boot and
 * mode stages. guiState bundles a target device state with its panel and refresh flags. MainState
 * holds the live device object, the shown panel and the requested guiState, and setDefault resets
 * all of them together.
 */
using System.Windows.Forms;

public enum deviceState
{
    Disconnected,
    Waiting,
    Rebooting,
    StartingBootloader,
    FirwmareUpgrade,
    StartingFirmware,
    TestModeSelection,
    TestModeSelected,
    TestMode,
    NormalMode,
    RescueMode,
    BootFailed,
    empty,
}

namespace velvitra
{
    //-------------------------------------------------------------------
    public class guiState
    {
        public deviceState devicestate;
        public Panel showpanel;
        public RefreshSetting refreshsetting;
        public bool refreshed;
        public bool disableUpdatesUntilCommandIsComplete;
        public bool refreshGUIuponCommandCompletion;

        /// <summary>
        /// refreshed is not a parameter, so every new guiState starts with it false.
        /// </summary>
        public guiState(deviceState devicestate, Panel showpanel, RefreshSetting refreshsetting, bool disableUpdatesUntilCommandIsComplete, bool refreshGUIuponCommandCompletion)
        {
            this.devicestate = devicestate;
            this.showpanel = showpanel;
            this.refreshsetting = refreshsetting;
            this.disableUpdatesUntilCommandIsComplete = disableUpdatesUntilCommandIsComplete;
            this.refreshGUIuponCommandCompletion = refreshGUIuponCommandCompletion;
        }
    }

    //-------------------------------------------------------------------
    public class MainState
    {
        public gsedevice device;
        public Panel currentPanel;
        public guiState requestedState;
        public bool commandActive;
        public Panel defaultPanel;

        public MainState(Panel homePanel)
        {
            // Must be stored before setDefault runs, because setDefault copies defaultPanel into
            // currentPanel and into the requested state.
            defaultPanel = homePanel;
            setDefault();
        }

        public void setDefault()
        {
            // Replaces the device object, so any state held by the previous gsedevice is dropped.
            device = new gsedevice();
            currentPanel = defaultPanel;
            requestedState = new guiState(deviceState.TestMode, defaultPanel, RefreshSetting.Off, false, false);
            commandActive = false;
        }
    }
}
