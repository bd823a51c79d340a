/*
 * A Windows Forms window that drives a serial-connected unit through five panels, hands user
 * requests to a background handler and shows what the unit reports. The workers call back through
 * the delegates built in the constructor: DeviceStatusChanged stores a snapshot of the unit and
 * refills the visible panel, and CommandComplete ends the pending request. All shared GUI state
 * lives in mainState: the unit snapshot, the requested panel and mode, and the pending-command
 * flag. A firmware upgrade first stops the main worker and waits for it, then runs its own worker
 * on a new serial port. The main worker is started again only when DebugPrintout is told the
 * upgrade has stopped.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace velvitra
{
    public partial class MainForm : Form
    {
        // Posted by the workers with BeginInvoke, so each runs on the form's thread.
        public DelegateDebugPrintout m_DelegateDebugPrintout;
        public DelegatFirmwareUpdatePrintout m_DelegatFirmwareUpdatePrintout;
        public DelegatFirmwareSendFileProgress m_DelegatFirmwareSendFileProgress;
        public DelegateDeviceStatusChanged m_DelegateDeviceStatusChanged;
        public DelegateCommandComplete m_DelegateCommandComplete;

        /// <summary>
        /// The main worker: it receives every request from the buttons and reports status and
        /// completion back to this form.
        /// </summary>
        private gsehandler handler;
        private wellanoUpgrade upgrade;
        /// <summary>
        /// Read and written both by status callbacks and by button handlers: the unit snapshot, the
        /// requested GUI state, the current panel and the pending-command flag.
        /// </summary>
        private MainState mainState;
        /// <summary>
        /// Null until openBundle succeeds, and set back to null at the start of each open, so a
        /// failed open leaves no bundle to send.
        /// </summary>
        private bundlehandler bundle;
        /// <summary>
        /// Both images stay null until one of that kind is picked, and they are passed to the
        /// upgrade worker as they are.
        /// </summary>
        private FirmwareFile firmwareImage;
        private FirmwareFile bootloaderImage;
        private customProgressBar progressFirmware;
        private customProgressBar progressPower;
        private customProgressBar progressQuality;

        public MainForm()
        {
            InitializeComponent();
            // The delegates are created before either worker is built with a reference to this
            // form, so they already exist when a worker is handed the form.
            m_DelegateDebugPrintout = new DelegateDebugPrintout(DebugPrintout);
            m_DelegatFirmwareUpdatePrintout = new DelegatFirmwareUpdatePrintout(FirmwareUpdatePrintout);
            m_DelegatFirmwareSendFileProgress = new DelegatFirmwareSendFileProgress(FirmwareSendFileProgress);
            m_DelegateDeviceStatusChanged = new DelegateDeviceStatusChanged(DeviceStatusChanged);
            m_DelegateCommandComplete = new DelegateCommandComplete(CommandComplete);

            // The bars are added after InitializeComponent, so they are placed from the designer's
            // final layout.
            progressFirmware = addProgressBar(listViewBundle);
            progressPower = addProgressBar(labelPower);
            progressQuality = addProgressBar(labelQuality);

            // mainState is built before any showPanel call or status callback, because both read
            // it.
            mainState = new MainState(panelHome);
            handler = new gsehandler(this);
            upgrade = new wellanoUpgrade(this);
        }

        /// <summary>
        /// A bar under the given control, as wide as the rest of its panel, placed after the
        /// designer's controls have been scaled.
        /// </summary>
        private customProgressBar addProgressBar(Control above)
        {
            // Example: for a control with Left 12 and Bottom 100 in a 400-wide panel, the bar goes
            // at (12, 106) with size 388 by 24.
            customProgressBar bar = new customProgressBar(new Point(above.Left, above.Bottom + 6), new Size(above.Parent.Width - above.Left, 24));
            above.Parent.Controls.Add(bar.control);
            return bar;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Starting the worker in Load rather than in the constructor means the form's handle
            // exists when the worker first posts with BeginInvoke.
            handler.StartWorker();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both workers are told to stop, but only the main worker is waited for before the
            // form closes.
            upgrade.StopWorker();
            handler.StopWorker();
            handler.waitUntilWorkerIsStopped();
        }

        private void showPanel(Panel panel)
        {
            mainState.currentPanel = panel;
            // Only the given panel stays visible. If it is not one of these five, all five are
            // hidden.
            foreach (Panel p in new Panel[] { panelHome, panelTestMode, panelNormalMode, panelFirmware, panelUpgrade })
            {
                p.Visible = (p == panel);
            }
        }

        private void DebugPrintout(String str, bool upgradeStopped)
        {
            textBoxDebug.AppendText(str);
            if (upgradeStopped)
            {
                // The upgrade had the port; the main worker takes it back.
                buttonUpgradeStart.Enabled = true;
                handler.StartWorker();
            }
        }

        private void FirmwareUpdatePrintout(String str)
        {
            textBoxFirmwareLog.AppendText(str);
        }

        private void FirmwareSendFileProgress(int currentFile, int filecount, UPDATESTAE state)
        {
            switch (state)
            {
                case UPDATESTAE.SendingFiles:
                    // The bar counts only the files finished before the current one. Example: file
                    // 3 of 5 gives (3 - 1) * 100 / 5 = 40 with integer division.
                    showProgress(progressFirmware, (currentFile - 1) * 100 / filecount, Color.SteelBlue, String.Format("Sending file {0} of {1}", currentFile, filecount));
                    break;
                case UPDATESTAE.Updating:
                    showProgress(progressFirmware, 100, Color.Orange, "Updating...");
                    break;
                case UPDATESTAE.Done:
                    showProgress(progressFirmware, 100, Color.Green, "Done");
                    break;
                // Every state not listed above, including Error, shows a red bar.
                default:
                    showProgress(progressFirmware, 100, Color.Red, "Error");
                    break;
            }
        }

        private static void showProgress(customProgressBar bar, int value, Color color, String text)
        {
            bar.value = value;
            bar.color = color;
            bar.text = text;
        }

        private void DeviceStatusChanged(gsedevice device)
        {
            // On a disconnect the GUI state is reset and its current panel is shown before the new
            // snapshot is stored.
            if (device.state == deviceState.Disconnected)
            {
                mainState.setDefault();
                showPanel(mainState.currentPanel);
            }
            // All later checks in this method read the stored clone, not the object passed in.
            mainState.device = device.clone();
            labelState.Text = mainState.device.state.ToString();

            guiState requested = mainState.requestedState;
            // Until the unit is synched and in the requested mode, only the state label changes.
            if (!mainState.device.isSynched || mainState.device.state != requested.devicestate)
                return;
            if (mainState.currentPanel != requested.showpanel)
                showPanel(requested.showpanel);
            // While a command is pending and the requested state asks for it, the panel is not
            // refilled. CommandComplete clears the flag.
            if (mainState.commandActive && requested.disableUpdatesUntilCommandIsComplete)
                return;
            // Always refills on every status report. Once fills only while refreshed is false. Off
            // never fills, because neither test matches. The test panel uses Once, the normal and
            // firmware panels use Always, and the upgrade panel uses Off.
            if ((requested.refreshsetting == RefreshSetting.Always) || ((requested.refreshsetting == RefreshSetting.Once) && !requested.refreshed))
            {
                fillPanel(requested.showpanel, mainState.device);
                requested.refreshed = true;
            }
        }

        private void CommandComplete(bool result, String text)
        {
            mainState.commandActive = false;
            if (mainState.requestedState.refreshGUIuponCommandCompletion)
                mainState.requestedState.refreshed = false;
            labelStatus.Text = text;
        }

        private void fillPanel(Panel panel, gsedevice d)
        {
            // Only the test, normal and firmware panels are filled; the home and upgrade panels
            // are left as they are.
            if (panel == panelTestMode)
            {
                // The list is built as one flat array of name and value strings, which fillList
                // takes two at a time.
                fillList(listViewTestInfo, identity(d).Concat(new String[] {
                    "Modem firmware", d.modemFirmwareVersion, "Modem bootloader", d.modemBootloaderVersion,
                    "Home server IREF", d.config.homeServer_IREF.ToString(), "APN", d.config.APN,
                    "SIM selection", d.config.useInternalSIM ? "Internal" : "External",
                    "SIM status", d.statusSIMasInt + " " + d.statusSIMasString, "ICCID", d.ICCID,
                    "Attempts left", d.attemptsLeftSIM.ToString(), "IMSI", d.IMSI }).Concat(inputs(d)).ToArray());
                textBoxAddress.Text = d.config.homeServer_address;
                textBoxPort.Text = d.config.homeServer_port.ToString();
                // The pin bank is rebuilt from the unit's config on each fill, so rows added or
                // marked locally but not yet sent are dropped.
                listViewPinBank.Items.Clear();
                foreach (pinSetting pin in d.config.pinBank)
                {
                    listViewPinBank.Items.Add(pinItem(pin));
                }
                // Only the value 1 checks the box; any other value unchecks it.
                checkBoxSimLock.Checked = d.config.SimLockActive == 1;
                checkBoxDout1.Checked = d.outputs.dout1_value;
                checkBoxDout2.Checked = d.outputs.dout2_value;
                checkBoxDout3.Checked = d.outputs.dout3_value;
                checkBoxDout4.Checked = d.outputs.dout4_value;
                // The invariant culture writes a decimal point whatever the locale, matching how
                // parseNumber reads the box back.
                textBoxAout1.Text = d.outputs.aout1_value.ToString(CultureInfo.InvariantCulture);
            }
            else if (panel == panelNormalMode)
            {
                // RSRP and RSRQ are parsed into helper objects that give each bar its value,
                // colour and text.
                SignalPower power = new SignalPower();
                power.parse(d.RSRP);
                SignalQuality quality = new SignalQuality();
                quality.parse(d.RSRQ);
                showProgress(progressPower, power.as_0to100(), power.asColor(), power.asGrade() + ", " + power.asInterval());
                showProgress(progressQuality, quality.as_0to100(), quality.asColor(), quality.asGrade() + ", " + quality.asInterval());
                // The outputs are shown as digits, so true, false, false, true becomes "1 0 0 1",
                // and an AOUT1 of 2.5 becomes "2.500 V".
                fillList(listViewNormalInfo, new String[] {
                    "Registered", d.registrated ? "Yes" : "No", "Server connected", d.connectedToServer ? "Yes" : "No", "IP address", d.IPaddress,
                    "Home server", d.config.homeServer_address + ":" + d.config.homeServer_port, "Home server IREF", d.config.homeServer_IREF.ToString(),
                    "APN", d.config.APN }.Concat(identity(d)).Concat(inputs(d)).Concat(new String[] {
                    "DOUT1-4", String.Join(" ", new bool[] { d.outputs.dout1_value, d.outputs.dout2_value, d.outputs.dout3_value, d.outputs.dout4_value }.Select(v => v ? "1" : "0")),
                    "AOUT1", d.outputs.aout1_value.ToString("0.000", CultureInfo.InvariantCulture) + " V" }).ToArray());
            }
            else if (panel == panelFirmware)
            {
                labelFirmwareDevice.Text = String.Format("{0}: serial {1}, HW {2}, type {3}\r\nMCU firmware {4}, bootloader {5}", d.state, d.SerialNum, d.hwversion, d.deviceType, d.mcuFirmwareVersion, d.mcuBootloaderVersion);
            }
        }

        private static String[] identity(gsedevice d)
        {
            // Shared by both lists: the test list puts these rows first, the normal list puts them
            // after the network rows.
            return new String[] { "IMEI", d.IMEI, "Serial number", d.SerialNum.ToString(), "HW version", d.hwversion.ToString(), "Device type", d.deviceType.ToString(),
                "MCU firmware", d.mcuFirmwareVersion, "MCU bootloader", d.mcuBootloaderVersion };
        }

        private static String[] inputs(gsedevice d)
        {
            wellano_inputs i = d.inputs;
            return new String[] {
                "AIN1", String.Format(CultureInfo.InvariantCulture, "{0:0.000}, {1}", i.ain1_value, i.ain1_setting_volt ? "VOLT" : "not VOLT"),
                "AIN2", String.Format(CultureInfo.InvariantCulture, "{0:0.000}, {1}", i.ain2_value, i.ain2_setting_volt ? "VOLT" : "not VOLT"),
                "DIN1", digitalInput(i.din1_value, i.din1_freq, i.din1_pulseCtr),
                "DIN2", digitalInput(i.din2_value, i.din2_freq, i.din2_pulseCtr),
                "DIN3", digitalInput(i.din3_value, i.din3_freq, i.din3_pulseCtr) };
        }

        private static String digitalInput(bool value, double freq, UInt64 pulseCtr)
        {
            // Example: true, 12.3456 and 42 give "1, 12.346 Hz, 42 pulses".
            return String.Format(CultureInfo.InvariantCulture, "{0}, {1:0.000} Hz, {2} pulses", value ? 1 : 0, freq, pulseCtr);
        }

        /// <summary>
        /// Fills a two-column list from name, value pairs.
        /// </summary>
        private static void fillList(ListView list, String[] pairs)
        {
            // BeginUpdate and EndUpdate hold off redrawing while the list is cleared and refilled.
            list.BeginUpdate();
            list.Items.Clear();
            // The loop needs a full pair, so a trailing name without a value is dropped; five
            // entries give two rows. A null value shows as an empty cell.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                list.Items.Add(new ListViewItem(new String[] { pairs[i], pairs[i + 1] ?? "" }));
            }
            list.EndUpdate();
        }

        private static ListViewItem pinItem(pinSetting pin)
        {
            // The pinSetting is kept in Tag, so deleting and sending the config read the object
            // back from its row.
            return new ListViewItem(new String[] { pin.ICCID, pin.code.ToString(), pin.pinStatus.ToString() }) { Tag = pin };
        }

        /// <summary>
        /// Error, told to the user, when the text is no number from 0 to max (whole when asked);
        /// else whether it differs from the unit's value.
        /// </summary>
        private parseResult parseNumber(TextBox box, double current, double max, bool whole, out double value)
        {
            // Any one of these checks fails the value: it must parse in the invariant culture, lie
            // between 0 and max, and, if whole is set, have no fraction. Example: "1.5" with whole
            // set is an error, and "8080" against a current value of 80 is UpdatedVal. The value
            // is still written out on error.
            if (!double.TryParse(box.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value < 0 || value > max || (whole && value != Math.Floor(value)))
            {
                labelStatus.Text = String.Format("Error: \"{0}\" is not a valid value, nothing sent", box.Text);
                return parseResult.Error;
            }
            // The comparison is exact equality on doubles.
            return value == current ? parseResult.NoUpdateVal : parseResult.UpdatedVal;
        }

        /// <summary>
        /// An empty box gives no PIN; the unit holds no PIN to compare with.
        /// </summary>
        private parseResult parsePin(TextBox box, out pinSetting pin)
        {
            double code;
            pin = null;
            // Text that is only whitespace also counts as empty.
            if (box.Text.Trim() == "")
                return parseResult.NoUpdateVal;
            // The current value -1 can never equal an accepted value, since those are at least 0,
            // so any non-empty PIN that parses gives UpdatedVal. The UInt32 maximum keeps the cast
            // below in range.
            parseResult result = parseNumber(box, -1, UInt32.MaxValue, true, out code);
            if (result != parseResult.Error)
                pin = new pinSetting(PINSTATUS.newPin, (UInt32)code, mainState.device.ICCID);
            return result;
        }

        /// <summary>
        /// A request is refused while another is pending.
        /// </summary>
        private void request(bool accepted)
        {
            // The flag goes up only when the handler accepted the request, and CommandComplete
            // takes it down.
            if (accepted)
            {
                mainState.commandActive = true;
                labelStatus.Text = "Request sent...";
            }
            else
            {
                labelStatus.Text = "Another request is pending, try again";
            }
        }

        private void buttonHome_Click(object sender, EventArgs e)
        {
            // Home resets the GUI state without asking the unit for any mode.
            mainState.setDefault();
            showPanel(mainState.currentPanel);
        }

        private void buttonTestMode_Click(object sender, EventArgs e)
        {
            // The test panel fills once and passes true for both flags. The normal and firmware
            // panels refresh always and pass false.
            mainState.requestedState = new guiState(deviceState.TestMode, panelTestMode, RefreshSetting.Once, true, true);
            handler.requestDeviceState(deviceState.TestMode);
        }

        private void buttonNormalMode_Click(object sender, EventArgs e)
        {
            mainState.requestedState = new guiState(deviceState.NormalMode, panelNormalMode, RefreshSetting.Always, false, false);
            handler.requestDeviceState(deviceState.NormalMode);
        }

        private void buttonFirmware_Click(object sender, EventArgs e)
        {
            // A unit in rescue mode takes a bundle as it is; any other goes to test mode first.
            mainState.requestedState = new guiState(mainState.device.state == deviceState.RescueMode ? deviceState.RescueMode : deviceState.TestMode, panelFirmware, RefreshSetting.Always, false, false);
            // The unit is asked for test mode even when rescue mode is the awaited state. The
            // panel appears only when the reported state matches the awaited one.
            handler.requestDeviceState(deviceState.TestMode);
        }

        private void buttonUpgrade_Click(object sender, EventArgs e)
        {
            // Shown at once: a unit whose boot failed is never synched.
            mainState.requestedState = new guiState(mainState.device.state, panelUpgrade, RefreshSetting.Off, false, false);
            // With refresh Off, status reports never fill this panel.
            showPanel(panelUpgrade);
        }

        private void buttonPinAdd_Click(object sender, EventArgs e)
        {
            pinSetting pin;
            // Because parsePin gives NoUpdateVal only for an empty box, this refuses an empty
            // ICCID or an empty or invalid PIN.
            if (textBoxPinBankIccid.Text.Trim() == "" || parsePin(textBoxPinBankPin, out pin) != parseResult.UpdatedVal)
            {
                labelStatus.Text = "Error: enter an ICCID and its PIN";
                return;
            }
            // The typed ICCID replaces the one parsePin took from the unit.
            pin.ICCID = textBoxPinBankIccid.Text.Trim();
            listViewPinBank.Items.Add(pinItem(pin));
        }

        private void buttonPinDelete_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listViewPinBank.SelectedItems)
            {
                pinSetting pin = (pinSetting)item.Tag;
                if (pin.pinStatus == PINSTATUS.newPin)
                {
                    // Never sent, so there is nothing to delete on the unit.
                    listViewPinBank.Items.Remove(item);
                    continue;
                }
                // A PIN the unit already holds stays in the list, marked deletePin, so the next
                // config send carries the deletion.
                pin.pinStatus = PINSTATUS.deletePin;
                item.SubItems[2].Text = pin.pinStatus.ToString();
            }
        }

        private void buttonSendConfig_Click(object sender, EventArgs e)
        {
            // Edits go into a clone of the snapshot's config, not into the snapshot itself.
            wellano_config cfg = mainState.device.config.clone();
            double port;
            pinSetting currentPin, newPin, puk;
            // The checks stop at the first error; parseNumber has already written the message. The
            // UInt16 maximum keeps the port cast below in range.
            if (parseNumber(textBoxPort, cfg.homeServer_port, UInt16.MaxValue, true, out port) == parseResult.Error
                || parsePin(textBoxCurrentPin, out currentPin) == parseResult.Error
                || parsePin(textBoxNewPin, out newPin) == parseResult.Error
                || parsePin(textBoxPuk, out puk) == parseResult.Error)
                return;
            // A PIN change or a PUK without a new PIN is refused before anything is copied into
            // the config.
            if ((checkBoxChangePin.Checked || puk != null) && newPin == null)
            {
                labelStatus.Text = "Error: a PIN change or a PUK needs the new PIN, nothing sent";
                return;
            }
            cfg.homeServer_port = (UInt16)port;
            cfg.homeServer_address = textBoxAddress.Text.Trim();
            // The pin bank is rebuilt from the rows in list order, including new rows and rows
            // marked for deletion.
            cfg.pinBank = listViewPinBank.Items.Cast<ListViewItem>().Select(item => (pinSetting)item.Tag).ToList();
            cfg.SimLockEnabled = checkBoxSimLock.Checked;
            cfg.currentPin = currentPin;
            cfg.changeSIMpin = checkBoxChangePin.Checked;
            cfg.newPin = newPin;
            cfg.currentPUK = puk;
            cfg.issueRestart = checkBoxRestartAfter.Checked;
            request(handler.requestSendConfig(cfg));
        }

        private void buttonDefaultHomeServer_Click(object sender, EventArgs e)
        {
            request(handler.requestDefaultHomeServer());
        }

        private void buttonSetOutputs_Click(object sender, EventArgs e)
        {
            double aout;
            // The limit is UInt32.MaxValue / 1000000.0, about 4294.967295, and fractions are
            // allowed.
            if (parseNumber(textBoxAout1, mainState.device.outputs.aout1_value, UInt32.MaxValue / 1000000.0, false, out aout) == parseResult.Error)
                return;
            // Only Error stops the send. Unchanged values are sent too, with all four digital
            // outputs taken from the check boxes.
            request(handler.requestSetOutputs(new wellano_outputs() { dout1_value = checkBoxDout1.Checked, dout2_value = checkBoxDout2.Checked, dout3_value = checkBoxDout3.Checked, dout4_value = checkBoxDout4.Checked, aout1_value = aout }));
        }

        private void buttonRestart_Click(object sender, EventArgs e)
        {
            request(handler.requestRestartDevice());
        }

        private void buttonOpenBundle_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog() { Filter = "Firmware bundle (*.zip)|*.zip" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    openBundle(dialog.FileName);
            }
        }

        public void openBundle(String path)
        {
            // The bundle and the list are cleared first, so a failed open leaves neither.
            bundle = null;
            listViewBundle.Items.Clear();
            try
            {
                bundle = new bundlehandler(path);
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Error: " + ex.Message;
                return;
            }
            // Each entry in inffileList heads a chain followed through nextInfFile, and every file
            // in every chain gets one row.
            foreach (inffile first in bundle.inffileList)
            {
                for (inffile file = first; file != null; file = file.nextInfFile)
                {
                    listViewBundle.Items.Add(new ListViewItem(new String[] { file.filename, ((FILETYPE)file.filetype).ToString(), file.version }));
                }
            }
            labelStatus.Text = "Opened " + Path.GetFileName(path);
        }

        private void buttonSendBundle_Click(object sender, EventArgs e)
        {
            if (bundle == null)
            {
                labelStatus.Text = "Error: open a bundle first";
                return;
            }
            // The log is cleared so it holds only the output of this send.
            textBoxFirmwareLog.Clear();
            request(handler.requestSendFirmware(bundle));
        }

        private void buttonAbort_Click(object sender, EventArgs e)
        {
            handler.abortRequest();
        }

        private void buttonPickFirmware_Click(object sender, EventArgs e)
        {
            pickImage(false);
        }

        private void buttonPickBootloader_Click(object sender, EventArgs e)
        {
            pickImage(true);
        }

        private void pickImage(bool bootloader)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    openImage(dialog.FileName, bootloader);
            }
        }

        /// <summary>
        /// An image whose header does not match its content is refused with a message.
        /// </summary>
        public void openImage(String path, bool bootloader)
        {
            FirmwareFile image;
            try
            {
                // The whole file is read into memory. Errors from reading or from FirmwareFile go
                // to the status label, and the image picked earlier of that kind is kept.
                image = new FirmwareFile(File.ReadAllBytes(path));
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Error: " + ex.Message;
                return;
            }
            String text = String.Format("{0}: {1} {2}", Path.GetFileName(path), image.fileType, common.getVersionAsString(image.version));
            if (bootloader)
            {
                bootloaderImage = image;
                labelBootloaderImage.Text = text;
            }
            else
            {
                firmwareImage = image;
                labelFirmwareImage.Text = text;
            }
        }

        private void buttonUpgradeStart_Click(object sender, EventArgs e)
        {
            // The main worker is stopped and waited for before the upgrade opens the port.
            handler.StopWorker();
            handler.waitUntilWorkerIsStopped();
            // The start button stays disabled until DebugPrintout receives upgradeStopped.
            buttonUpgradeStart.Enabled = false;
            // The port is created here with the autodetected name at 460800 baud, 8 data bits, no
            // parity and one stop bit, and handed to the upgrade worker together with both images.
            upgrade.StartWorker(new SerialPort(autodetectCom.GetPortName(), 460800, Parity.None, 8, StopBits.One), firmwareImage, bootloaderImage);
        }

        private void buttonUpgradeStop_Click(object sender, EventArgs e)
        {
            // The main worker is not restarted here; DebugPrintout does that when it receives
            // upgradeStopped.
            upgrade.StopWorker();
        }
    }
}
