/*
 * Holds one frame as it is decoded byte by byte, with its received and computed CRC.
 */
using System;

namespace velvitra
{
    public class decodedPacket
    {
        public dState state;
        public byte payLoadLength;
        public byte type;
        public UInt16 pIndex;
        public byte[] payload;
        public UInt32 pcrc;
        public UInt32 ccrc;
    }
}
