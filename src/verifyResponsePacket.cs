/*
 * Decodes the 10-byte verify reply. It holds a flag and a version for the bootloader, then the
 * same for the firmware.
 */
using System;

namespace velvitra
{
    public class verifyResponsePacket
    {
        public Boolean blOK;
        public UInt32 blVersion;
        public Boolean fwOK;
        public UInt32 fwVersion;

        public Boolean decode(byte[] payload)
        {
            if ((payload != null) && (payload.Length == 10))
            {
                blOK = payload[0] == 1;
                // Big-endian version bytes. A flag counts as OK only when it is exactly 1.
                blVersion = (uint)((payload[1] << 24) + (payload[2] << 16) + (payload[3] << 8) + payload[4]);
                fwOK = payload[5] == 1;
                fwVersion = (uint)((payload[6] << 24) + (payload[7] << 16) + (payload[8] << 8) + payload[9]);
                return true;
            }
            return false;
        }
    }
}
