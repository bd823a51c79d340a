/*
 * Holds one SIM PIN entry: its status, its numeric code and the ICCID it is for. clone builds a
 * new entry with the same three values.
 */
using System;

namespace velvitra
{
    public class pinSetting
    {
        public PINSTATUS pinStatus;
        public UInt32 code = 0;
        public String ICCID { get; set; }
        public pinSetting(PINSTATUS pinStatus, UInt32 code, String iccid)
        {
            this.pinStatus = pinStatus;
            this.code = code;
            this.ICCID = iccid;
        }
        public pinSetting clone()
        {
            return new pinSetting(pinStatus, code, ICCID);
        }
    }
}
