using System;

namespace velvitra
{
    /// <summary>
    /// CRC-32 (reflected polynomial 0xEDB88320), as zip and Ethernet use it.
    /// </summary>
    public static class crc32
    {
        /// <summary>
        /// One running step, without the final inversion.
        /// </summary>
        public static UInt32 Crc32_CalcChar(byte value, UInt32 crc)
        {
            crc ^= value;
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return crc;
        }

        /// <summary>
        /// The finished CRC-32 of length bytes from offset: starts at 0xFFFFFFFF, result inverted.
        /// </summary>
        public static UInt32 Crc32_CalcBuf(byte[] buffer, UInt32 offset, UInt32 length)
        {
            UInt32 crc = 0xFFFFFFFF;
            for (UInt32 i = offset; i < offset + length; i++)
            {
                crc = Crc32_CalcChar(buffer[i], crc);
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
