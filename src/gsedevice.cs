/*
 * Holds the state known about one device: its inputs, outputs and configuration, identity numbers,
 * network status and software version strings. clone gives an independent copy, because the nested
 * input, output and configuration objects are cloned and not shared. resetDeviceInfo clears the
 * identity and version data, so the device must be read again before isSynched is set.
 */
using System;

namespace velvitra
{
    public class gsedevice
    {
        public Boolean isSynched = false;

        public deviceState state = deviceState.empty;
        public deviceState RequestedState = deviceState.TestMode;
        public wellano_inputs inputs = new wellano_inputs();
        public wellano_outputs outputs = new wellano_outputs();
        public wellano_config config = new wellano_config();

        public UInt32 deviceType = 0;

        public string IMEI;
        public string ICCID;
        public string IMSI;

        public UInt32 RSRP = 0;
        public UInt32 RSRQ = 0;
        public UInt32 SerialNum = 0;
        public UInt32 hwversion = 0;

        /* SW versions */
        public string mcuFirmwareVersion = "";
        public string mcuBootloaderVersion = "";
        /// <summary>
        /// These defaults have the same shape as real version strings. The modem firmware default
        /// has three '_' parts with a three-part middle, which is the form
        /// modemFirmware.parseString accepts.
        /// </summary>
        public string modemBootloaderVersion = "0.000";
        public string modemFirmwareVersion = "00.000_00.000.00_00";

        public string IPaddress;
        public bool connectedToServer = false;
        public bool registrated = false;
        public string statusSIMasString;
        public int statusSIMasInt;
        public bool ioReady = false;
        public int attemptsLeftSIM = 0;

        /// <summary>
        /// Value fields and strings are copied as they are, while inputs, outputs and config are
        /// deep-copied through their own clone methods. Changes to the copy's nested objects
        /// therefore do not reach this instance.
        /// </summary>
        public gsedevice clone()
        {
            return new gsedevice()
            {
                isSynched = this.isSynched,
                state = this.state,
                RequestedState = this.RequestedState,
                inputs = this.inputs.clone(),
                outputs = this.outputs.clone(),
                config = this.config.clone(),
                deviceType = this.deviceType,
                IMEI = this.IMEI,
                ICCID = this.ICCID,
                IMSI = this.IMSI,
                RSRP = this.RSRP,
                RSRQ = this.RSRQ,
                SerialNum = this.SerialNum,
                hwversion = this.hwversion,
                mcuFirmwareVersion = this.mcuFirmwareVersion,
                mcuBootloaderVersion = this.mcuBootloaderVersion,
                modemBootloaderVersion = this.modemBootloaderVersion,
                modemFirmwareVersion = this.modemFirmwareVersion,
                IPaddress = this.IPaddress,
                connectedToServer = this.connectedToServer,
                registrated = this.registrated,
                statusSIMasString = this.statusSIMasString,
                statusSIMasInt = this.statusSIMasInt,
                ioReady = this.ioReady,
                attemptsLeftSIM = this.attemptsLeftSIM,
            };
        }

        public void resetModemVersions()
        {
            this.modemBootloaderVersion = "0.000";
            this.modemFirmwareVersion = "00.000_00.000.00_00";
        }

        /// <summary>
        /// Clears identity, serial number, hardware version and all version strings, and marks the
        /// device as not synched. ICCID, IMSI, signal values, IP address, SIM status and the nested
        /// objects are left as they are.
        /// </summary>
        public void resetDeviceInfo()
        {
            // A device still in the empty state stays empty, and any other device drops back to
            // Waiting.
            if (state != deviceState.empty)
            {
                state = deviceState.Waiting;
            }

            IMEI = null;
            SerialNum = 0;
            hwversion = 0;

            mcuFirmwareVersion = "";
            mcuBootloaderVersion = "";
            resetModemVersions();

            isSynched = false;
        }
    }
}
