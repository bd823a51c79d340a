/*
 * Decodes the one-byte erase reply and sets filetype even when it returns false. It returns true
 * only for firmware or bootloader types.
 */
using System;

namespace velvitra
{
    public class eraseResponsePacket
    {
        public COM_FTYPE filetype;

        public Boolean decode(byte[] payload)
        {
            if ((payload != null) && (payload.Length == 1))
            {
                filetype = (COM_FTYPE)payload[0];
                return filetype == COM_FTYPE.FILETYPE_FIRMWARE || filetype == COM_FTYPE.FILETYPE_BOOTLOADER;
            }

            return false;
        }
    }
}
