/*
 * Holds a device's settings: the SIM PIN bank, SIM and SIM-lock options, the home server address,
 * IREF and port, the APN, and the PIN and PUK values for a pending PIN change or restart. clone
 * gives a copy that shares no pinSetting with this instance.
 */
using System;
using System.Collections.Generic;

namespace velvitra
{
    public class wellano_config
    {
        public List<pinSetting> pinBank = new List<pinSetting>();
        public Boolean useInternalSIM = false;
        public String homeServer_address;
        public UInt32 homeServer_IREF = 0;
        public UInt16 homeServer_port = 0;
        public String APN;

        public int SimLockActive;
        public UInt32 SimLockPin;
        public Boolean SimLockEnabled;

        public Boolean changeSIMpin = false;
        public pinSetting currentPin;
        public pinSetting newPin;
        public pinSetting currentPUK;
        public Boolean issueRestart = false;

        /// <summary>
        /// Each pinBank entry is cloned into a new list, so editing the copy's list or entries
        /// leaves this instance unchanged.
        /// </summary>
        public wellano_config clone()
        {
            wellano_config e = new wellano_config();
            e.pinBank = new List<pinSetting>();
            foreach (pinSetting p in this.pinBank)
            {
                e.pinBank.Add(p.clone());
            }
            e.useInternalSIM = this.useInternalSIM;
            e.homeServer_address = this.homeServer_address;
            e.homeServer_IREF = this.homeServer_IREF;
            e.homeServer_port = this.homeServer_port;
            e.APN = this.APN;

            e.SimLockActive = this.SimLockActive;
            e.SimLockPin = this.SimLockPin;
            e.SimLockEnabled = this.SimLockEnabled;

            e.changeSIMpin = this.changeSIMpin;
            // A null PIN or PUK stays null in the copy, because a new instance starts with these
            // fields unset.
            if (currentPin != null) { e.currentPin = this.currentPin.clone(); }
            if (newPin != null) { e.newPin = this.newPin.clone(); }
            if (currentPUK != null) { e.currentPUK = this.currentPUK.clone(); }
            e.issueRestart = this.issueRestart;

            return e;
        }
    }
}
