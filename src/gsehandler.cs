/*
 * Runs a background worker that talks to a serial-connected device: each pass it connects if
 * needed, runs at most one queued command, works out the device mode and reads that mode's status,
 * then reports to the form. The public request methods place one command into the shared
 * commandObj while holding the static mutex. The worker holds the same mutex for a whole pass, so
 * a request waits for the current pass to finish and is accepted only if no other command is
 * pending. Firmware updates flow from sendFiles to writeFile to sendFile, which splits each file
 * into CRC-checked framed packets and waits for acknowledgement packets. The worker turns
 * exceptions into device state changes or error messages, and abortCommand is polled between steps
 * so a user abort can end an update early.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace velvitra
{
    /// <summary>
    /// Every result reaches the UI through BeginInvoke on MainForm delegates, so no method here
    /// updates the form directly from the worker thread.
    /// </summary>
    public class gsehandler
    {
        /// <summary>
        /// Static, so every instance shares this lock. It guards commandObj and each whole worker
        /// pass. A Mutex is owned by a thread, so each WaitOne must be paired with ReleaseMutex on
        /// that same thread.
        /// </summary>
        static Mutex mut = new Mutex();
        serial _serial = new serial();
        gsedevice device = new gsedevice();
        /// <summary>
        /// Holds a single pending command. A cmd of COMMAND.None means the slot is free. The worker
        /// sets it back to None after every pass, whether the command succeeded or not.
        /// </summary>
        commandObject commandObj = new commandObject();

        /// <summary>
        /// fileCount is the total number of files across all inffile chains being uploaded, and
        /// currentFile is the 1-based number of the file now being sent. sendFiles resets both, and
        /// writeFile increments currentFile. Both feed the progress delegate.
        /// </summary>
        private int fileCount = 0;
        private int currentFile = 0;

        /// <summary>
        /// Reply timeouts in milliseconds for serial commands. Quick register reads use the short
        /// value, while modem, SIM and home-server queries use the long one.
        /// </summary>
        const int SHORT_TIMEOUT = 2000;
        const int LONG_TIMEOUT = 15000;

        /// <summary>
        /// Set into the packet type byte of a file's final packet only, so for example an inf
        /// transfer's last packet carries type 0x81 instead of 0x01.
        /// </summary>
        const int LASTPACKETBIT = 0x80;
        const int MAXPACKETSIZE = 128;
        /// <summary>
        /// A full packet holds 116 payload bytes plus 12 bytes of framing (7 header bytes, 4 CRC
        /// bytes and ETX), which gives 128 bytes.
        /// </summary>
        const int MAXPAYLOADLENGTH = 116;

        /// <summary>
        /// Types 0x01 and 0x02 are sent by this host in sendFile, and types 0x03 to 0x06 are read
        /// back from the device's reply packets.
        /// </summary>
        const int PACKETTYPE_INFTRANSFEER = 0x01;   // inffile
        const int PACKETTYPE_DATATRANSFEER = 0x02;   // datafile
        const int PACKETTYPE_READY = 0x03;
        const int PACKETTYPE_ACK_READY = 0x04;
        const int PACKETTYPE_ACK_BUSY = 0x05;
        const int PACKETTYPE_ERROR = 0x06;

        /// <summary>
        /// Values matched against inffile.filetype in sendFiles. Any other value aborts the whole
        /// update.
        /// </summary>
        const int FILETYPE_MCU_FW = 1;
        const int FILETYPE_MCU_BOOT = 2;
        const int FILETYPE_MDM_FW = 3;
        const int FILETYPE_MDM_BOOT = 4;

        /// <summary>
        /// STX and DLE start every frame and ETX ends it. handleResponse uses these three bytes to
        /// find a reply inside noisy input.
        /// </summary>
        const byte PACKETFRAME_STX = 0x01;
        const byte PACKETFRAME_DLE = 0xFE;
        const byte PACKETFRAME_ETX = 0x03;

        /// <summary>
        /// Header positions are fixed. The CRC and ETX indices hold for an empty payload, and
        /// sendFile adds pktLength to them. For example, with 116 payload bytes the CRC sits at
        /// 123..126 and ETX at 127.
        /// </summary>
        const int PACKETINDEX_STX = 0;
        const int PACKETINDEX_DLE = 1;
        const int PACKETINDEX_PKT_TYPE = 2;
        const int PACKETINDEX_PKT_LENGTH_MSB = 3;
        const int PACKETINDEX_PKT_LENGTH_LSB = 4;
        const int PACKETINDEX_PKT_COUNTER_MSB = 5;
        const int PACKETINDEX_PKT_COUNTER_LSB = 6;
        const int PACKETINDEX_PAYLOAD = 7;
        const int PACKETINDEX_CRC_BYTE_1 = 7;
        const int PACKETINDEX_CRC_BYTE_2 = 8;
        const int PACKETINDEX_CRC_BYTE_3 = 9;
        const int PACKETINDEX_CRC_BYTE_4 = 10;
        const int PACKETINDEX_ETX = 11;


        /// <summary>
        /// Also used as the pause between uploaded files and as the read window while waiting for
        /// the device to come back after its restart.
        /// </summary>
        const int SERIAL_ACK_TIMEOUT = 1000; /* (ms) */
        const int SERIAL_CHARACTER_TIMEOUT = 100; /* (ms) inter-character timeout */


        private Thread workerThread;
        /// <summary>
        /// The worker loop polls the stop event. The stopped event is set only after the loop ends
        /// and the port is closed, and waitUntilWorkerIsStopped blocks on it.
        /// </summary>
        private ManualResetEvent m_EventStopWorkerThread;
        private ManualResetEvent m_EventWorkerThreadStopped;

        /// <summary>
        /// Written by abortRequest from the caller's thread and reset by requestSendFirmware.
        /// sendFiles, writeFile and sendFile read it between files and before each packet.
        /// </summary>
        private bool abortCommand = false;

        MainForm m_Form1;

        /// <summary>
        /// Both events start non-signalled. The worker thread does not exist until StartWorker is
        /// called.
        /// </summary>
        public gsehandler(MainForm form)
        {
            m_Form1 = form;
            m_EventStopWorkerThread = new ManualResetEvent(false);
            m_EventWorkerThreadStopped = new ManualResetEvent(false);
        }

        /// <summary>
        /// Only stored here. The worker reads it to pick the character sent during test-mode
        /// selection, and to restart the device when its current Test or Normal mode differs from
        /// this one.
        /// </summary>
        public void requestDeviceState(deviceState RequestedState)
        {
            device.RequestedState = RequestedState;
        }

        /// <summary>
        /// Only sets the flag. The worker notices it at its next check, which in sendFile is before
        /// the next packet is built.
        /// </summary>
        public void abortRequest()
        {
            abortCommand = true;
        }
        
        /// <summary>
        /// Returns false when another command is already pending. abortCommand is cleared before
        /// that check, so even a rejected firmware request wipes a pending abort. Setting the
        /// unused command fields to null lets handleCommand test only the field that matches the
        /// command.
        /// </summary>
        public bool requestSendFirmware(bundlehandler bundle)
        {
            bool retval = false;
            mut.WaitOne();

            abortCommand = false;
            if (commandObj.cmd == COMMAND.None)
            {
                commandObj.cmd = COMMAND.SendFirmware;
                commandObj.bundle = bundle;
                commandObj.cfg = null;
                commandObj.outputs = null;
                retval = true;
            }

            mut.ReleaseMutex();
            return retval;
        }

        /// <summary>
        /// Follows the same slot pattern as requestSendFirmware. WaitOne can block for a whole
        /// worker pass, including a long firmware upload, before the slot is checked.
        /// </summary>
        public bool requestSendConfig(wellano_config config)
        {
            bool retval = false;
            mut.WaitOne();

            if (commandObj.cmd == COMMAND.None)
            {
                commandObj.cmd = COMMAND.SendConfig;
                commandObj.bundle = null;
                commandObj.cfg = config;
                commandObj.outputs = null;
                retval = true;
            }

            mut.ReleaseMutex();
            return retval;
        }

        /// <summary>
        /// The outputs object is kept by reference and read only when the worker runs writeOutputs
        /// on a later pass.
        /// </summary>
        public bool requestSetOutputs(wellano_outputs outputs)
        {
            bool retval = false;
            mut.WaitOne();

            if (commandObj.cmd == COMMAND.None)
            {
                commandObj.cmd = COMMAND.SetOutputs;
                commandObj.bundle = null;
                commandObj.cfg = null;
                commandObj.outputs = outputs;
                retval = true;
            }

            mut.ReleaseMutex();
            return retval;
        }


        /// <summary>
        /// Queues a restart, which handleCommand carries out only while the device is in Test or
        /// Normal mode.
        /// </summary>
        public bool requestRestartDevice()
        {
            bool retval = false;
            mut.WaitOne();

            if (commandObj.cmd == COMMAND.None)
            {
                commandObj.cmd = COMMAND.RestartDevice;
                commandObj.bundle = null;
                commandObj.cfg = null;
                commandObj.outputs = null;
                retval = true;
            }

            mut.ReleaseMutex();
            return retval;
        }


        /// <summary>
        /// Queues a reset of the home-server settings to defaults, which handleCommand runs only in
        /// Test mode.
        /// </summary>
        public bool requestDefaultHomeServer()
        {
            bool retval = false;
            mut.WaitOne();

            if (commandObj.cmd == COMMAND.None)
            {
                commandObj.cmd = COMMAND.SetDefaultHomeServer;
                commandObj.bundle = null;
                commandObj.cfg = null;
                commandObj.outputs = null;
                retval = true;
            }

            mut.ReleaseMutex();
            return retval;
        }

        /// <summary>
        /// Counts the inf files linked through nextInfFile, including this one, by recursion. For
        /// example, a chain A→B→C returns 1+1+1 = 3.
        /// </summary>
        private int countFiles(inffile inf)
        {
            if (inf.nextInfFile != null)
            {
                return 1 + countFiles(inf.nextInfFile);
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Checks every bundle file against the installed versions before anything is sent. Any
        /// file older than the device, of unknown type, or with an unreadable modem version aborts
        /// the whole update. Files with equal versions are skipped and newer ones are queued. The
        /// queued chains are then uploaded in order, and the method restarts the device and waits
        /// up to 60 seconds of serial silence for its ready banner.
        /// </summary>
        private bool sendFiles(List<inffile> files)
        {
            float deviceVersion, fileVersion;
            modemFirmware deviceModemFw = new modemFirmware();
            modemFirmware updateModemFw = new modemFirmware();

            List<inffile> upgradableFiles = new List<inffile>();
            if (files.Count == 0)
            {
                m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Error - No files to update\r\n");
                return false;
            }
            
            foreach (inffile file in files)
            {
                if (abortCommand == true) { return false; }
                //no need to update if version in bundle-file is the same as in device
                switch (file.filetype)
                {
                    case FILETYPE_MCU_FW:
                        // Versions are compared as invariant-culture floats, so "1.10" parses as
                        // 1.1 and counts as older than "1.9". A string that is not a number throws
                        // FormatException, a SystemException, which the worker handles as a lost
                        // connection.
                        deviceVersion = float.Parse(device.mcuFirmwareVersion, System.Globalization.CultureInfo.InvariantCulture);
                        fileVersion = float.Parse(file.version, System.Globalization.CultureInfo.InvariantCulture);
                        if (fileVersion > deviceVersion)
                        {
                            upgradableFiles.Add(file);
                        }
                        else if (deviceVersion > fileVersion)
                        {
                            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Aborting - Installed MCU firmware is newer then file in bundle\r\n");
                            return false;
                        }
                        break;

                    case FILETYPE_MCU_BOOT:
                        deviceVersion = float.Parse(device.mcuBootloaderVersion, System.Globalization.CultureInfo.InvariantCulture);
                        fileVersion = float.Parse(file.version, System.Globalization.CultureInfo.InvariantCulture);
                        if (fileVersion > deviceVersion)
                        {
                            upgradableFiles.Add(file);
                        }
                        else if (deviceVersion > fileVersion)
                        {
                            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Aborting - Installed MCU bootloader is newer then file in bundle\r\n");
                            return false;
                        }
                        break;

                    case FILETYPE_MDM_BOOT:
                        deviceVersion = float.Parse(device.modemBootloaderVersion, System.Globalization.CultureInfo.InvariantCulture);
                        fileVersion = float.Parse(file.version, System.Globalization.CultureInfo.InvariantCulture);

                        if (fileVersion > deviceVersion)
                        {
                            upgradableFiles.Add(file);
                        }
                        else if (deviceVersion > fileVersion)
                        {
                            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Aborting - Installed Modem bootloader is newer then file in bundle\r\n");
                            return false;
                        }
                        break;

                    // Modem versions have three parts. An update is taken when either revision is
                    // higher, even if the other one is lower. For example, a device at (2,5) and a
                    // file at (3,4) upgrades, because the first test wins before the downgrade
                    // test. When both revisions match, a higher SoftwareVersion decides. If all
                    // three parts are equal, nothing matches and the file is skipped.
                    case FILETYPE_MDM_FW:
                        if (!deviceModemFw.parseString(device.modemFirmwareVersion)) { m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Aborting - Invalid modem firwmare version\r\n"); return false; };
                        if (!updateModemFw.parseString(file.version)) { m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Aborting - Invalid modem firwmare version\r\n"); return false; };

                        if ((updateModemFw.modemRevision > deviceModemFw.modemRevision) || (updateModemFw.applicationRevision > deviceModemFw.applicationRevision)){
                            upgradableFiles.Add(file);
                        }
                        else if ((updateModemFw.modemRevision == deviceModemFw.modemRevision) && (updateModemFw.applicationRevision == deviceModemFw.applicationRevision) && (updateModemFw.SoftwareVersion > deviceModemFw.SoftwareVersion))
                        {
                            upgradableFiles.Add(file);
                        }
                        else if ((updateModemFw.modemRevision < deviceModemFw.modemRevision) || (updateModemFw.applicationRevision < deviceModemFw.applicationRevision) || (updateModemFw.SoftwareVersion < deviceModemFw.SoftwareVersion))
                        {
                            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Aborting - Installed Modem firmware is newer then file in bundle\r\n");
                            return false;
                        }

                        break;
                    
                    default:
                        m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Aborting - Unknown file type in bundle\r\n");
                        return false;
                }
            }

            // Reset before counting, so progress from an earlier update never carries over into
            // this one.
            fileCount = 0;
            currentFile = 0;

            // Each queued file adds the length of its whole chain, because writeFile also sends
            // the files linked from it.
            foreach (inffile file in upgradableFiles)
            {
                fileCount += countFiles(file);
            }

            // Every file matched the installed versions, so the method reports success without
            // restarting the device.
            if(fileCount == 0)
            {
                m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Done! No need to update\r\n");
                return true;
            }

            foreach (inffile file in upgradableFiles)
            {
                if (abortCommand == true) { return false; }
                // A failed chain stops the update at once, so files later in the list are never
                // sent.
                if (writeFile(file) == false)
                {
                    return false;
                }
                Thread.Sleep(SERIAL_ACK_TIMEOUT);
            }

            // Tells the form that all files are sent and the device is now applying the update.
            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareSendFileProgress, currentFile, fileCount, UPDATESTAE.Updating);

            // Uses the overload that sends :RESTART without waiting for OK, marks the state as
            // Rebooting and notifies the form. The 3 second sleep gives the device time to go down
            // before reading starts.
            restartDevice(device);
            Thread.Sleep(3000);

            // The stopwatch restarts on every received chunk, so the 60 second limit counts
            // silence rather than total time. A device that keeps printing can hold this loop for
            // longer.
            Stopwatch RestartWatch = Stopwatch.StartNew();
          
            while (true)
            {
                byte[] received = _serial.ReadBytes(SERIAL_ACK_TIMEOUT, SERIAL_CHARACTER_TIMEOUT, true, 0);

                // The abort check comes after the read, so an abort still waits out one read
                // window and then reports Error.
                if (abortCommand == true) { break; }

                if (received != null)
                {
                    RestartWatch.Restart();
                    string text = Encoding.UTF8.GetString(received, 0, received.Length);
                    if (text == null) { continue; }

                    m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, text);

                    // Every received chunk is forwarded to the form first. Success needs the ready
                    // marker to appear inside a single chunk.
                    if (!text.Contains("uShell: Ready"))
                    {
                        continue;
                    }
                    else
                    {
                        m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareSendFileProgress, currentFile, fileCount, UPDATESTAE.Done);
                        return true;
                    }
                }
                if (RestartWatch.ElapsedMilliseconds > 60000)
                {
                    break;
                }
            }

            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareSendFileProgress, currentFile, fileCount, UPDATESTAE.Error);
            return false;
        }

        /// <summary>
        /// Runs the pending command only if the device state allows it, and otherwise returns
        /// false. The worker then reports that as "Request Error". handleCommand runs before the
        /// mode is read on the current pass, so device.state here is the value left by the previous
        /// pass. With no command pending it returns false, and the worker reports nothing.
        /// </summary>
        private bool handleCommand()
        {
            bool retval = false;
            switch (commandObj.cmd)
            {
                case COMMAND.SendConfig:
                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Handle Command: SendConfig\r\n", false);
                if (device.state == deviceState.TestMode)
                    {
                        if (commandObj.cfg != null)
                        {
                            retval = writeConfig(commandObj.cfg);
                        }
                    }
                    break;

                case COMMAND.SendFirmware:
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Handle Command: SendFirmware\r\n", false);
                    // Firmware may also be sent in RescueMode, the only command allowed in that
                    // state.
                    if ((device.state == deviceState.TestMode) || (device.state == deviceState.RescueMode))
                    {
                        if (commandObj.bundle != null)
                        {
                            retval = sendFiles(commandObj.bundle.inffileList);
                        }
                    }
                    break;

                case COMMAND.SetOutputs:
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Handle Command: SetOutputs\r\n", false);
                    if (device.state == deviceState.TestMode)
                    {
                        if(commandObj.outputs != null)
                        {
                            retval = writeOutputs(commandObj.outputs);
                        }
                    }
                    break;
                    
                
                case COMMAND.RestartDevice:
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Handle Command: ResetDevice\r\n", false);
                    if ((device.state == deviceState.TestMode) || (device.state == deviceState.NormalMode))
                    {
                        // Marked unsynchronised first, so the form does not treat the previous
                        // readings as current while the device restarts.
                        device.isSynched = false;
                        retval = restartDevice();
                    }
                    else
                    {
                        retval = false;
                    }
                    break;

                
                case COMMAND.SetDefaultHomeServer:
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Handle Command: SetDefaultHomeServer\r\n", false);
                    if (device.state == deviceState.TestMode)
                    {
                        device.isSynched = false;
                        retval = writeDefaultHomeServer(device);
                    }
                    break;
               
            }
            return retval;
        }
        
        /// <summary>
        /// Fire-and-forget restart used by the worker and sendFiles. It does not wait for a reply
        /// because the device is going down, and it sets Rebooting so later code sees the change.
        /// </summary>
        private void restartDevice(gsedevice device)
        {
            _serial.Send(":RESTART\r\n");
            device.state = deviceState.Rebooting;
            m_Form1.BeginInvoke(m_Form1.m_DelegateDeviceStatusChanged, device);
            
        }
        /// <summary>
        /// The doubled backslash sends a literal backslash and "n" inside the text, followed by a
        /// real CRLF terminator. The timestamp uses a 12-hour clock with no AM/PM marker.
        /// </summary>
        private void dummyWriteRS485(gsedevice device)
        {
            _serial.SendWaitOK($":RS485:TRANSMIT {DateTime.Now.ToString("hh:mm:ss")} TESTING RS485-PORT, SN={device.SerialNum}\\n\r\n", SHORT_TIMEOUT);
        }
        /// <summary>
        /// The device reports scaled integers. Analog values are in millionths, for example 2500000
        /// becomes 2.5, and frequencies are in thousandths, for example 50000 becomes 50.0. Digital
        /// inputs count as set when greater than 0, but digital outputs only when exactly 1.
        /// </summary>
        private void readIO(gsedevice device)
        {
            device.outputs.aout1_value = _serial.SendParseUint32(":IO:AOUT1:VALUE?\r\n", SHORT_TIMEOUT) / 1000000.0;
            device.inputs.ain1_value = _serial.SendParseInt32(":IO:AIN1:VALUE?\r\n", SHORT_TIMEOUT) / 1000000.0;
            device.inputs.ain2_value = _serial.SendParseInt32(":IO:AIN2:VALUE?\r\n", SHORT_TIMEOUT) / 1000000.0;
            device.inputs.ain1_setting_volt = _serial.SendGetResultstr(":FS:IO:AIN1:SETTING?\r\n", SHORT_TIMEOUT) == "VOLT";
            device.inputs.ain2_setting_volt = _serial.SendGetResultstr(":FS:IO:AIN2:SETTING?\r\n", SHORT_TIMEOUT) == "VOLT";
            device.inputs.din1_value = _serial.SendParseInt32(":IO:DIN1:VALUE?\r\n", SHORT_TIMEOUT)>0;
            device.inputs.din2_value = _serial.SendParseInt32(":IO:DIN2:VALUE?\r\n", SHORT_TIMEOUT)>0;
            device.inputs.din3_value = _serial.SendParseInt32(":IO:DIN3:VALUE?\r\n", SHORT_TIMEOUT)>0;
            device.inputs.din1_pulseCtr = _serial.SendParseUint64(":IO:DIN1:PULSECTR?\r\n", SHORT_TIMEOUT);
            device.inputs.din2_pulseCtr = _serial.SendParseUint64(":IO:DIN2:PULSECTR?\r\n", SHORT_TIMEOUT);
            device.inputs.din3_pulseCtr = _serial.SendParseUint64(":IO:DIN3:PULSECTR?\r\n", SHORT_TIMEOUT);
            device.inputs.din1_freq = _serial.SendParseUint32(":IO:DIN1:FREQ?\r\n", SHORT_TIMEOUT) / 1000.0;
            device.inputs.din2_freq = _serial.SendParseUint32(":IO:DIN2:FREQ?\r\n", SHORT_TIMEOUT) / 1000.0;
            device.inputs.din3_freq = _serial.SendParseUint32(":IO:DIN3:FREQ?\r\n", SHORT_TIMEOUT) / 1000.0;
            device.outputs.dout1_value = _serial.SendParseUint32(":IO:DOUT1:VALUE?\r\n", SHORT_TIMEOUT) == 1;
            device.outputs.dout2_value = _serial.SendParseUint32(":IO:DOUT2:VALUE?\r\n", SHORT_TIMEOUT) == 1;
            device.outputs.dout3_value = _serial.SendParseUint32(":IO:DOUT3:VALUE?\r\n", SHORT_TIMEOUT) == 1;
            device.outputs.dout4_value = _serial.SendParseUint32(":IO:DOUT4:VALUE?\r\n", SHORT_TIMEOUT) == 1;
        }

        /// <summary>
        /// Maps the reply 0, 1 or 2 to Normal, Test or Rescue mode. Any other number throws
        /// InvalidResponseException, which the worker only logs, so the state from the previous
        /// pass stays in place.
        /// </summary>
        private void readTestmode(gsedevice device)
        {
            uint testMode = _serial.SendParseUint32(":MODE:CONFIGTOOL\r\n", SHORT_TIMEOUT);
            switch (testMode)
            {
                case 0:
                    device.state = deviceState.NormalMode;
                    break;
                case 1:
                    device.state = deviceState.TestMode;
                    break;
                case 2:
                    device.state = deviceState.RescueMode;
                    break;
                default:
                    throw new InvalidResponseException("InvalidResponseException: TX: invalid response " + testMode + " to :MODE:CONFIGTOOL");
            }


        }
        private void readModemInfo(gsedevice device)
        {
            device.modemBootloaderVersion = _serial.SendGetResultstr(":MODEM:BOOTLOADER:STR?\r\n", LONG_TIMEOUT);
            device.modemFirmwareVersion = _serial.SendGetResultstr(":MODEM:FW:STR?\r\n", LONG_TIMEOUT);
        }
        /// <summary>
        /// Uses the long timeout because the query goes to the modem.
        /// </summary>
        private void readIMEI(gsedevice device)
        {
            device.IMEI = _serial.SendGetResultstr(":MODEM:IMEI?\r\n", LONG_TIMEOUT);
        }

        private void readDeviceInfo(gsedevice device)
        {
            device.deviceType = _serial.SendParseUint32(":DEVICE:TYPE?\r\n", SHORT_TIMEOUT);
            device.hwversion = _serial.SendParseUint32(":DEVICE:HW?\r\n", SHORT_TIMEOUT);
            device.mcuFirmwareVersion = _serial.SendGetResultstr(":DEVICE:FW:STR?\r\n", SHORT_TIMEOUT);
            device.mcuBootloaderVersion = _serial.SendGetResultstr(":DEVICE:BOOTLOADER:STR?\r\n", SHORT_TIMEOUT);
            device.SerialNum = _serial.SendParseUint32(":FB1:SERIAL?\r\n", SHORT_TIMEOUT);
        }
        private void readHomeServerSettings(gsedevice device)
        {
            device.config.homeServer_IREF = _serial.SendParseUint32(":FS:HOMESERVER:IREF?\r\n", LONG_TIMEOUT);
            device.config.homeServer_port = _serial.SendParseUint16(":FS:HOMESERVER:PORT?\r\n", LONG_TIMEOUT);
            device.config.homeServer_address = _serial.SendGetResultstr(":FS:HOMESERVER:ADDRESS?\r\n", LONG_TIMEOUT);
            device.config.APN = _serial.SendGetResultstr(":FB2:APN?\r\n", SHORT_TIMEOUT);
        }
        /// <summary>
        /// The signal reply must hold exactly two fields or an exception is thrown.
        /// Convert.ToUInt32 throws on text that is not an unsigned number, for example "-95", and
        /// that SystemException is then handled by the worker as a lost connection.
        /// </summary>
        private void readConnectionStatus(gsedevice device)
        {
            device.registrated = _serial.SendParseUint32(":MODEM:CONNECTED?\r\n", LONG_TIMEOUT) == 1;
            string[] signal = _serial.SendParseStringArray(":MODEM:CONNECTION:SIGNAL?\r\n", LONG_TIMEOUT);
            if (signal.Length == 2)
            {
                device.RSRP = Convert.ToUInt32(signal[0]);
                device.RSRQ = Convert.ToUInt32(signal[1]);
            }
            else
            {
                throw new InvalidResponseException("InvalidResponseException: TX: invalid length of :MODEM:CONNECTION:SIGNAL? response");
            }
            device.connectedToServer = _serial.SendParseUint32(":HOMESERVER:CONNECTED?\r\n", LONG_TIMEOUT) == 1;

            device.IPaddress = _serial.SendGetResultstr(":MODEM:IP?\r\n", LONG_TIMEOUT);
            // A null reply is shown as "N/A" rather than left empty.
            if (device.IPaddress == null)
            {
                device.IPaddress = "N/A";
            }



        }
        /// <summary>
        /// Placeholder values are written first, so if a query throws partway through, the form
        /// sees "SIMFAIL" or -1 instead of values from an earlier SIM. The pin bank is cleared and
        /// rebuilt from the device on every call.
        /// </summary>
        private void readSIMstatus(gsedevice device)
        {
            device.statusSIMasInt = -1;
            device.attemptsLeftSIM = -1;
            device.ICCID = "SIMFAIL";
            device.IMSI = "SIMFAIL";
            device.statusSIMasString = "SIMFAIL";

            device.config.pinBank.Clear();

            device.config.useInternalSIM = _serial.SendParseBool(":FB2:SIM:SELECT?\r\n", LONG_TIMEOUT);

        
            string[] pinBank = _serial.SendParseStringArray(":FB2:SIM:PINBANK?\r\n", LONG_TIMEOUT);
            
            if (pinBank != null)
            {
                foreach (var entry in pinBank)
                {
                    if (entry.Length > 0)
                    {
                        // Each entry is expected as "name:code", for example "abc:1234" gives
                        // "abc" and 1234. An entry without exactly one colon is kept whole with
                        // code 0, and empty entries are dropped.
                        string[] pinBankpair = entry.Split(':');
                        if (pinBankpair.Length == 2)
                        {
                            device.config.pinBank.Add(new pinSetting(PINSTATUS.readPin, Convert.ToUInt32(pinBankpair[1]), pinBankpair[0]));
                        }
                        else
                        {
                            device.config.pinBank.Add(new pinSetting(PINSTATUS.readPin, 0, entry));
                        }
                    }
                }
            }
            
            device.config.SimLockActive = _serial.SendParseInt32(":SIM:LOCK?\r\n", LONG_TIMEOUT);
            
            // Exactly two fields are required: a numeric status and its text.
            string[] statuses = _serial.SendParseStringArray(":SIM:STATUS?\r\n", LONG_TIMEOUT);
            if ((statuses == null) || (statuses.Length != 2))
            {
                throw new InvalidResponseException("InvalidResponseException: TX: invalid length of :SIM:STATUS? response");
            }
            device.statusSIMasInt = Convert.ToInt32(statuses[0]);
            device.statusSIMasString = statuses[1];

            device.ICCID = _serial.SendGetResultstr(":SIM:ICCID?\r\n", LONG_TIMEOUT);
            device.attemptsLeftSIM = _serial.SendParseInt32(":SIM:ATTEMPTSLEFT?\r\n", LONG_TIMEOUT);

            // The IMSI is queried only when the SIM lock reads 0 and the status is not -1.
            // Otherwise the "SIMFAIL" placeholder stays.
            if ((device.config.SimLockActive == 0) && (device.statusSIMasInt != -1))
                device.IMSI = _serial.SendGetResultstr(":SIM:IMSI?\r\n", LONG_TIMEOUT); //Will not include IMSI in update if in locked
        }
        /// <summary>
        /// Order matters. Home-server settings and pin-bank changes are sent and saved first, then
        /// PUK or PIN changes, then the lock is made to match SimLockEnabled using the PIN that is
        /// now current. Any failed SIM step throws CommandException. The worker catches it, reports
        /// the message as a failure and clears the command. The method never returns false.
        /// </summary>
        private bool writeConfig(wellano_config cfg)
        {
            bool restartNeeded = false;
            
            _serial.SendWaitOK($":FS:HOMESERVER:PORT {cfg.homeServer_port}\r\n", LONG_TIMEOUT);
            _serial.SendWaitOK($":FS:HOMESERVER:ADDRESS {cfg.homeServer_address}\r\n", LONG_TIMEOUT);
            // Deletions are sent before additions, with a code of -1, so an entry can be removed
            // and re-added in one call.
            List<pinSetting> deleteList = cfg.pinBank.Where(m => (m.pinStatus == PINSTATUS.deletePin)).ToList();
            foreach (var pin in deleteList)
            {
                _serial.SendWaitOK($":FB2:SIM:PIN {pin.ICCID},-1\r\n", LONG_TIMEOUT);
            }
            List<pinSetting> newList = cfg.pinBank.Where(m => (m.pinStatus == PINSTATUS.newPin)).ToList();
            foreach (var pin in newList)
            {
                _serial.SendWaitOK($":FB2:SIM:PIN {pin.ICCID},{pin.code}\r\n", LONG_TIMEOUT);
            }
            _serial.SendWaitOK($":FB2:SAVE 1\r\n", SHORT_TIMEOUT);
            
            // A PUK entry takes priority over a PIN change. After it succeeds the new PIN becomes
            // current, so the lock step below uses the new code. This path does not set
            // restartNeeded.
            if (cfg.currentPUK != null && cfg.newPin != null)
            {
                if (!_serial.SendParseBool($":SIM:PUK {cfg.currentPUK.code},{cfg.newPin.code}\r\n", LONG_TIMEOUT))
                {
                    throw new CommandException("Failed to enter PUK, is code correct?");
                }
                cfg.currentPin = cfg.newPin;
            }
            else if (cfg.currentPin != null && cfg.SimLockEnabled && cfg.changeSIMpin)
            {
                if (!_serial.SendParseBool($":SIM:CHANGEPIN {cfg.currentPin.code},{cfg.newPin.code}\r\n", LONG_TIMEOUT))
                {
                    throw new CommandException("Failed to change PIN code, is current PIN correct?\r\nNote: To many attempts will require PUK-code!");
                }
                cfg.currentPin = cfg.newPin;
                restartNeeded = true;
            }
            // The lock query reads 1 for locked and 0 for unlocked. A command is sent only when
            // the device differs from the requested setting, because each wrong PIN uses up an
            // attempt.
            if (cfg.currentPin != null)
            {
                int lockStatus = _serial.SendParseInt32(":SIM:LOCK?\r\n", LONG_TIMEOUT);
                if (cfg.SimLockEnabled)
                {
                    if (lockStatus != 1)
                    {
                        if (!_serial.SendParseBool($":SIM:LOCK {cfg.currentPin.code}\r\n", LONG_TIMEOUT))
                        {
                            throw new CommandException("Failed to lock SIM, is PIN correct?\r\nNote: To many attempts will require PUK-code!");
                        }
                        restartNeeded = true;
                    }
                }
                else
                {
                    if (lockStatus != 0)
                    {
                        if (!_serial.SendParseBool($":SIM:UNLOCK {cfg.currentPin.code}\r\n", LONG_TIMEOUT))
                        {
                            throw new CommandException("Failed to unlock SIM, is PIN correct?\r\nNote: To many attempts will require PUK-code!");
                        }
                        restartNeeded = true;
                    }
                }
            }

            // If the pin bank changed, the modem is restarted, unless a lock, unlock or PIN change
            // has already set restartNeeded.
            if ((deleteList.Count > 0) || (newList.Count > 0))
            {
                //If stuff has changed in the pinbank, but no actions demanded a modem restart, issue a modem restart now...
                if (!restartNeeded)
                {
                    _serial.SendWaitOK(":MODEM:RESTART\r\n", LONG_TIMEOUT);
                }
            }
            // A full restart is sent without waiting for OK, since the device will not answer. The
            // 3 second sleep holds the worker before its next read.
            if (cfg.issueRestart)
            {
                _serial.Send(":RESTART\r\n");
                Thread.Sleep(3000);
            }
            return true;

        }

        /// <summary>
        /// Always returns true, because failures come back as exceptions from the serial calls. The
        /// analog value is scaled to millionths and truncated to UInt32, for example 2.5 is sent as
        /// 2500000.
        /// </summary>
        private bool writeOutputs(wellano_outputs outputs)
        {
            _serial.SendWaitOK($":IO:DOUT1:VALUE {(outputs.dout1_value ? "1" : "0")}\r\n", SHORT_TIMEOUT);
            _serial.SendWaitOK($":IO:DOUT2:VALUE {(outputs.dout2_value ? "1" : "0")}\r\n", SHORT_TIMEOUT);
            _serial.SendWaitOK($":IO:DOUT3:VALUE {(outputs.dout3_value ? "1" : "0")}\r\n", SHORT_TIMEOUT);
            _serial.SendWaitOK($":IO:DOUT4:VALUE {(outputs.dout4_value ? "1" : "0")}\r\n", SHORT_TIMEOUT);
            _serial.SendWaitOK(":IO:AOUT1:VALUE " + ((UInt32)(outputs.aout1_value * 1000000.0)) + "\r\n", SHORT_TIMEOUT);
            return true;
        }

        /// <summary>
        /// Unlike the overload that takes a device, this version waits for an OK reply and leaves
        /// device.state alone.
        /// </summary>
        private bool restartDevice()
        {
            _serial.SendWaitOK(":RESTART\r\n", SHORT_TIMEOUT);
            return true;
        }

        /// <summary>
        /// The settings are read back right after the reset, so the device object shows the
        /// defaults the device chose.
        /// </summary>
        private bool writeDefaultHomeServer(gsedevice device)
        {
            _serial.SendWaitOK(":HOMESERVER:DEFAULT 1\r\n", SHORT_TIMEOUT);
            readHomeServerSettings(device);
            return true;
        }
        /// <summary>
        /// Slides forward one byte at a time until a 12-byte window starts with STX and DLE and has
        /// ETX at index 11. It then returns the array from that point. For example, one junk byte
        /// in front of a 12-byte reply is dropped after one step. ETX is checked only at index 11,
        /// so only replies with no payload are found. Null is returned once fewer than 12 bytes
        /// remain.
        /// </summary>
        private byte[] handleResponse(byte[] respone)
        {
            if (respone == null)
            {
                return null;
            }
            while (respone.Length >= 12)
            {
                //remove all junk before specific package begins
                if ((respone[PACKETINDEX_STX] == PACKETFRAME_STX) && (respone[PACKETINDEX_DLE] == PACKETFRAME_DLE) && (respone[PACKETINDEX_ETX] == PACKETFRAME_ETX))
                {
                    return respone;
                }
                else
                {
                    respone = respone.Skip(1).ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Accepts null for a missing reply. A non-null array comes from handleResponse, so it has
        /// at least 12 bytes and the type index can be read.
        /// </summary>
        private bool isReadyPacket(byte[] respone)
        {
            if (respone == null)
            {
                return false;
            }
            return (respone[PACKETINDEX_PKT_TYPE] == PACKETTYPE_READY);
        }
        private bool isAckReadyPacket(byte[] respone)
        {
            if (respone == null)
            {
                return false;
            }
            return (respone[PACKETINDEX_PKT_TYPE] == PACKETTYPE_ACK_READY);
        }
        private bool isAckBusyPacket(byte[] respone)
        {
            if (respone == null)
            {
                return false;
            }
            return (respone[PACKETINDEX_PKT_TYPE] == PACKETTYPE_ACK_BUSY);
        }
        private bool isErrorPacket(byte[] respone)
        {
            if (respone == null)
            {
                return false;
            }
            return (respone[PACKETINDEX_PKT_TYPE] == PACKETTYPE_ERROR);
        }

        /// <summary>
        /// Sends one file as numbered packets of up to 116 bytes and gives each packet up to 5
        /// attempts. An ACK_READY with a matching counter moves on at once. An ACK_BUSY with a
        /// matching counter moves on only after a READY packet arrives within timeout_ms. A counter
        /// mismatch, no reply, or any other packet type causes a resend. An empty file sends
        /// nothing and returns true. An abort throws abortCommandException instead of returning
        /// false.
        /// </summary>
        private bool sendFile(int filetype, byte[] file, int timeout_ms)
        {
            Stopwatch printfSw = Stopwatch.StartNew();

            byte[] respone;
            UInt16 pktLength;
            UInt16 pktNr = 0;
            bool isWELLANOReady = true;

            // For example, a 300-byte file goes out as payloads of 116, 116 and 68 bytes. Only the
            // last carries LASTPACKETBIT, and its length field is 70.
            for (int i = 0; i < file.Length;)
            {
                if(abortCommand == true)
                {
                    m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Aborted by user\r\n");
                    throw new abortCommandException("Aborting command");
                }
                int filelen = file.Length - i;
                if (filelen > MAXPAYLOADLENGTH)
                {
                    pktLength = MAXPAYLOADLENGTH;
                }
                else
                {
                    pktLength = (UInt16)(filelen);
                }
                // Changes only the local copy of the type, and only on the final packet, because
                // every earlier packet ends before the end of the file.
                if ((i + pktLength) >= file.Length)
                {
                    filetype = filetype | LASTPACKETBIT;
                }
                byte[] payload = new byte[pktLength + 12];
                payload[PACKETINDEX_STX] = PACKETFRAME_STX;
                payload[PACKETINDEX_DLE] = PACKETFRAME_DLE;
                payload[PACKETINDEX_PKT_TYPE] = (byte)filetype;
                // The length field is the payload plus 2. The packet counter is 16-bit, so it
                // wraps back to 0 after 65535 packets, which is about 7.6 MB of payload.
                payload[PACKETINDEX_PKT_LENGTH_MSB] = (byte)(((pktLength + 2) >> 8) & 0xFF);
                payload[PACKETINDEX_PKT_LENGTH_LSB] = (byte)((pktLength + 2) & 0xFF);
                payload[PACKETINDEX_PKT_COUNTER_MSB] = (byte)((pktNr >> 8) & 0xFF);
                payload[PACKETINDEX_PKT_COUNTER_LSB] = (byte)(pktNr & 0xFF);

                for (int j = 0; j < pktLength; j++)
                {
                    payload[PACKETINDEX_PAYLOAD + j] = file[i + j];
                }

                // CRC-32 covers the 7 header bytes and the payload, not the CRC or ETX. It is
                // stored most significant byte first directly after the payload.
                UInt32 crc = crc32.Crc32_CalcBuf(payload, 0, (uint)(pktLength + PACKETINDEX_PAYLOAD));
                payload[PACKETINDEX_CRC_BYTE_1 + pktLength] = (byte)((crc >> 24) & 0xFF);
                payload[PACKETINDEX_CRC_BYTE_2 + pktLength] = (byte)((crc >> 16) & 0xFF);
                payload[PACKETINDEX_CRC_BYTE_3 + pktLength] = (byte)((crc >> 8) & 0xFF);
                payload[PACKETINDEX_CRC_BYTE_4 + pktLength] = (byte)(crc & 0xFF);
                payload[PACKETINDEX_ETX + pktLength] = PACKETFRAME_ETX;
                int retries;
                for (retries = 0; retries < 5; retries++)
                {
                    // Clears input before every write, so leftover bytes from earlier traffic
                    // cannot be taken as this packet's acknowledgement.
                    _serial.DiscardInBuffer();
                    _serial.Write(payload, 0, payload.Length);
                    respone = _serial.ReadBytes(SERIAL_ACK_TIMEOUT, SERIAL_CHARACTER_TIMEOUT, false, 12);
                    respone = handleResponse(respone);
                    if (!isReadyPacket(respone))
                    {
                        if (isAckReadyPacket(respone))
                        {
                            isWELLANOReady = true;
                            // The echoed counter must equal this packet's counter. An
                            // acknowledgement for another packet causes a resend of this one.
                            if((respone[PACKETINDEX_PKT_COUNTER_MSB] != payload[PACKETINDEX_PKT_COUNTER_MSB])||(respone[PACKETINDEX_PKT_COUNTER_LSB] != payload[PACKETINDEX_PKT_COUNTER_LSB]))
                            {
                                continue;
                            }
                            break;
                        }
                        else if (isAckBusyPacket(respone))
                        {
                            isWELLANOReady = false;
                            if ((respone[PACKETINDEX_PKT_COUNTER_MSB] != payload[PACKETINDEX_PKT_COUNTER_MSB]) || (respone[PACKETINDEX_PKT_COUNTER_LSB] != payload[PACKETINDEX_PKT_COUNTER_LSB]))
                            {
                                continue;
                            }
                            break;
                        }
                        else if (isErrorPacket(respone))
                        {
                            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "WELLANO reported Error, aborting.\r\n");
                            return false;
                        }

                    }

                };
                // All 5 attempts ended without a matching acknowledgement, for example because
                // there was no reply or only counter mismatches.
                if (retries >= 5)
                {
                    m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Error, aborting...\r\n");
                    return false;
                }
                i += pktLength;
                pktNr++;
                // Progress text is printed at most about once a second, whatever the packet rate.
                if (printfSw.ElapsedMilliseconds > 1000)
                {
                    m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, $"Sent {i}/{file.Length} bytes...\r\n");
                    printfSw.Restart();
                }
                Stopwatch sw = Stopwatch.StartNew();
                
                // Entered only after an ACK_BUSY. Each read waits up to 1 second, and input that
                // is neither READY nor an error is discarded. The timeout_ms limit is checked
                // before each read, so the real wait can run up to one read window past it.
                while (isWELLANOReady == false)
                {

                    if (sw.ElapsedMilliseconds > timeout_ms)
                    {
                        m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, $"WELLANO timeout, no response within {(timeout_ms / 1000.0).ToString("N1")} seconds.\r\n");
                        return false;
                    }

                    respone = _serial.ReadBytes(SERIAL_ACK_TIMEOUT, SERIAL_CHARACTER_TIMEOUT, false, 12);
                    respone = handleResponse(respone);

                    if (isReadyPacket(respone))
                    {
                        isWELLANOReady = true;
                    }
                    else
                    {
                        if (isErrorPacket(respone))
                        {
                            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "WELLANO reported Error, aborting.\r\n");
                            return false;
                        }
                        _serial.DiscardInBuffer();
                    }
                };

            }


            return true;
        }
        /// <summary>
        /// Counts the file and announces it, starts an upload session by waiting for the device's
        /// prompt, sends the inf packets and then the data packets, and waits 10 seconds for "~OK".
        /// It then calls itself for the next file in the chain. Any failed step returns false, so
        /// later files in the chain are not sent.
        /// </summary>
        private bool writeFile(inffile file)
        {
            if (abortCommand == true) { return false; }
            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareSendFileProgress, ++currentFile, fileCount, UPDATESTAE.SendingFiles);

            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, $"File {file.filename}\r\n");
            if (_serial.SendWaitForStr($":FILE:UPLOAD\r\n", "Waiting for serial data...", SERIAL_ACK_TIMEOUT) == false)
            {
                m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Error - No \"waiting for data\" response received\r\n");
                return false;
            }
            
            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Sending inf...\r\n");
            // Only the inf of the last file in a chain gets a 5 minute busy timeout. Every other
            // transfer gets 5 seconds.
            if (sendFile(PACKETTYPE_INFTRANSFEER, file.infdata, (file.nextInfFile == null ? 300000 : 5000)) == false)
            {
                m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Error - Sending file\r\n");
                return false;
            }

            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Sending data...\r\n");
            if (sendFile(PACKETTYPE_DATATRANSFEER, file.filedata, 5000) == false)
            {
                m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Error - Sending file\r\n");
                return false;
            }

                        
            if(!_serial.WaitForStr($"~OK\r\n", 10000))
            {
                m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "Error - No \"~OK\" response received\r\n");
                return false;
            }

            m_Form1.BeginInvoke(m_Form1.m_DelegatFirmwareUpdatePrintout, "File Successfully sent\r\n");

            // Recursion depth grows with the chain length, and the result is true only if every
            // linked file succeeds.
            return (file.nextInfFile == null ? true : writeFile(file.nextInfFile));

        }

        /// <summary>
        /// Loops until StopWorker signals, checking the stop event for 10 ms per pass and then
        /// sleeping 500 ms. Each pass holds the mutex while it reconnects, runs the pending command
        /// and reads the device. It then clears the command slot, releases the mutex and reports
        /// the command result and device status to the form. Exception handlers change the state:
        /// IO and system errors close the port so the next pass reconnects, and a
        /// DeviceStateException installs the state it carries.
        /// </summary>
        private void taskEntry()
        {
            device.resetDeviceInfo();
            m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Worker thread started\r\n", false);
            m_Form1.BeginInvoke(m_Form1.m_DelegateDeviceStatusChanged, device);

            // This thread's loop will repeat until the event is signaled
            while (!m_EventStopWorkerThread.WaitOne(10, true))
            {
                // Loop's body
                bool success = false;


                mut.WaitOne();

                // Cleared at the start of every pass, so isSynched is true only after a full set
                // of reads succeeds in this pass.
                device.isSynched = false;
                try
                {
                    // Reconnects when the device state or the port shows no connection. A failed
                    // open leaves the state Disconnected, and the rest of the pass is skipped.
                    if ((device.state == deviceState.Disconnected) || !_serial.isPortOpen())
                    {
                        //Try to connect to the com-port
                        if (_serial.initPort())
                        {
                            device.state = deviceState.Waiting;
                            m_Form1.BeginInvoke(m_Form1.m_DelegateDeviceStatusChanged, device);
                        }
                        else
                        {
                            device.state = deviceState.Disconnected;
                            m_Form1.BeginInvoke(m_Form1.m_DelegateDeviceStatusChanged, device);
                        }
                    }

                    if (device.state != deviceState.Disconnected)
                    {

                        success = handleCommand();

                        //Test mode selection in wellano-bootup-test?
                        if (device.state == deviceState.TestModeSelection)
                        {
                            if (device.RequestedState == deviceState.NormalMode)
                            {
                                _serial.Send("0");    //Enter normal mode
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Sending 0 to set Normal-mode\r\n", false);

                                device.state = deviceState.TestModeSelected;
                            }
                            else
                            {
                                _serial.Send("4");    //Enter test mode
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Sending 4 to set Test-mode\r\n", false);

                                device.state = deviceState.TestModeSelected;
                            }
                        }
                        else
                        {
                            readTestmode(device);
                        }
                        switch (device.state)
                        {
                            case deviceState.TestMode:
                                // When Test mode is active but Normal mode is wanted, the device
                                // is restarted and the readings cleared instead of read.
                                if(device.RequestedState == deviceState.NormalMode)
                                {
                                    restartDevice(device);
                                    device.resetDeviceInfo();
                                }
                                else
                                {
                                    //Read device info
                                    readIMEI(device);
                                    readHomeServerSettings(device);
                                    readDeviceInfo(device);
                                    readModemInfo(device);
                                    readSIMstatus(device);
                                    readIO(device);
                                    // Sends an RS485 test line on every Test-mode pass, about
                                    // every half second while connected.
                                    dummyWriteRS485(device);

                                    device.isSynched = true;
                                }
                                break;
                            case deviceState.NormalMode:
                                if (device.RequestedState == deviceState.TestMode)
                                {
                                    restartDevice(device);
                                    device.resetDeviceInfo();
                                }
                                else
                                {
                                    readIMEI(device);
                                    readHomeServerSettings(device);
                                    readDeviceInfo(device);
                                    readConnectionStatus(device);
                                    readIO(device);

                                    device.isSynched = true;
                                }
                                break;
                            // Rescue mode reads only device information after clearing the modem
                            // versions, which gives sendFiles the values it compares against.
                            case deviceState.RescueMode:
                                device.resetModemVersions();
                                readDeviceInfo(device);
                                device.isSynched = true;
                                break;
                            default:
                                break;
                        }


                    }
                }
                catch (Exception ex) when (ex is IOException || ex is SystemException)
                {
                    device.resetDeviceInfo();
                    device.state = deviceState.Disconnected;
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDeviceStatusChanged, device);
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\n" + ex.Message + "\r\n", false);

                    _serial.closePort();
                }
                catch (DeviceStateException ex)
                {
                    device.state = ex.state;
                }
                catch (InvalidResponseException ex)
                {
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\n" + ex.Message + "\r\n", false);
                }
                catch (CommandException ex)
                {
                    m_Form1.BeginInvoke(m_Form1.m_DelegateCommandComplete, false, ex.error);
                    commandObj.cmd = COMMAND.None;
                }
                catch (Exception ex)
                {
                    device.resetDeviceInfo();
                    device.state = deviceState.Waiting;
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDeviceStatusChanged, device);
                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\n" + ex.Message + "\r\n", false);
                }
                // The command result is read and cleared while the mutex is still held, so a new
                // request cannot slip in between. The completion is reported after the release. A
                // command refused by handleCommand because of the device state still counts as
                // executed and is reported as "Request Error".
                bool CommandWasExecuted = (commandObj.cmd != COMMAND.None);
                commandObj.cmd = COMMAND.None;
                mut.ReleaseMutex();
                if(CommandWasExecuted)
                {
                    m_Form1.BeginInvoke(m_Form1.m_DelegateCommandComplete, success, success ? "Request OK" : "Request Error");
                }

                m_Form1.BeginInvoke(m_Form1.m_DelegateDeviceStatusChanged, device);


                Thread.Sleep(500);
            }
            // Reached only after the stop event is seen. The port is closed before the stopped
            // event is set, so a waiter knows the port is released.
            _serial.closePort();
            m_EventWorkerThreadStopped.Set();
        }
        /// <summary>
        /// Both events are reset before the thread starts, so a stop request from an earlier run
        /// does not end the new loop at once. As a background thread, the worker does not keep the
        /// process alive.
        /// </summary>
        public void StartWorker()
        {
            // Make sure to reset the stop and suspend events
            m_EventStopWorkerThread.Reset();
            m_EventWorkerThreadStopped.Reset();

            workerThread = new Thread(taskEntry);
            workerThread.Name = "Worker thread";
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        /// <summary>
        /// Only signals the event. The loop sees it at its next check, which can come after a long
        /// pass such as a firmware upload.
        /// </summary>
        public void StopWorker()
        {
            m_EventStopWorkerThread.Set();
        }

        /// <summary>
        /// Waits at most 3 seconds and ignores whether the worker actually stopped. It returns at
        /// once if the thread was never started or has already ended.
        /// </summary>
        public void waitUntilWorkerIsStopped()
        {
            // Make sure we have created the wokerThread (just in case)
            if (workerThread != null)
            {
                // Make sure the thread is actually alive before blocking for it
                if (workerThread.IsAlive)
                {
                    WaitHandle[] waitHandles = new WaitHandle[] { m_EventWorkerThreadStopped };

                    // Wait on the event for as long as we need to until the thread is definitely stopped (so we get synchronous behaviour when stopping, as events are asynchronous by nature)
                    WaitHandle.WaitAll(waitHandles, 3000, true);
                }
            }

        }


    }
}
