using System;

namespace velvitra
{
    public class filePacket
    {
        public decodeState state;

        public byte type = 1;
        public UInt16 payloadLength;
        public UInt16 packetNo;
        public int pIndex = 0;
        public UInt32 pcrc = 0xFFFFFFFF;
        public UInt32 ccrc = 0xFFFFFFFF;
        public Byte[] payloadBfr;
    }

    public class modemFirmware
    {
        public float modemRevision;
        public double applicationRevision;
        public float SoftwareVersion;

        /// <summary>
        /// Expects three '_' separated parts, with the middle part made of three '.' separated
        /// numbers. For a middle part of "1.2.3", applicationRevision = 1*1000000 + 2*100 + 3 =
        /// 1000203. A wrong part count returns false. A non-numeric part throws FormatException
        /// instead.
        /// </summary>
        public bool parseString(String versionAsString)
        {
            String[] ss = versionAsString.Split('_');
            if (ss.Length != 3)
                return false;
            String[] temp = ss[1].Split('.');
            if (temp.Length != 3)
                return false;
            modemRevision = float.Parse(ss[0], System.Globalization.CultureInfo.InvariantCulture);
            applicationRevision = (double.Parse(temp[0], System.Globalization.CultureInfo.InvariantCulture) * 1000000) + (double.Parse(temp[1], System.Globalization.CultureInfo.InvariantCulture) * 100) + (double.Parse(temp[2], System.Globalization.CultureInfo.InvariantCulture));
            SoftwareVersion = float.Parse(ss[2], System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }
    }
}
