/*
 * Reads a bootloader image file and splits it into blocks for upload, and parses modem version
 * strings. FirmwareFile's constructor reads the 13-byte header from the front of the file into a
 * FirmwareHeader and copies the rest as the image. It then rejects the file unless the type,
 * length and CRC all agree with that image. workerEntry in wellanoUpgrade then calls getBlock
 * block by block and later sends header.toByteArray, which writes the header back in the same
 * big-endian layout the constructor reads.
 */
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
        /// Accepts a string of three '_'-separated parts whose middle part has three '.'-separated
        /// numbers, and returns false otherwise without changing any field. Parsing uses the
        /// invariant culture, so '.' is the decimal point whatever the machine's locale. A part
        /// that is not a number makes Parse throw. Example: "1.5_2.3.4_7.1" gives modemRevision
        /// 1.5, applicationRevision 2*1000000 + 3*100 + 4 = 2000304, and SoftwareVersion 7.1.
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

    public class ByteData
    {
        public byte[] data;
    }

    /// <summary>
    /// The 13-byte image header: type (1 byte), version, image length and CRC-32 of the image,
    /// each a big-endian UInt32.
    /// </summary>
    public class FirmwareHeader
    {
        public const int SIZE = 13;
        public COM_FTYPE type;
        public UInt32 version;
        public UInt32 length;
        public UInt32 crc;

        /// <summary>
        /// Writes type at byte 0, then version, length and crc at bytes 1-4, 5-8 and 9-12, each
        /// most significant byte first. This is the layout the FirmwareFile constructor reads.
        /// Example: length 258 becomes 00 00 01 02 at bytes 5-8.
        /// </summary>
        public byte[] toByteArray()
        {
            byte[] b = new byte[SIZE];
            b[0] = (byte)type;
            UInt32[] fields = { version, length, crc };
            for (int i = 0; i < fields.Length; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    b[1 + i * 4 + j] = (byte)(fields[i] >> (24 - j * 8));
                }
            }
            return b;
        }
    }

    /// <summary>
    /// An image for the bootloader: the header, then the image. The header must match the image's
    /// length and CRC, else the constructor throws InvalidDataException.
    /// </summary>
    public class FirmwareFile
    {
        public const int BLOCKSIZE = 128;
        public FirmwareHeader header = new FirmwareHeader();
        public COM_FTYPE fileType { get { return header.type; } }
        public UInt32 version { get { return header.version; } }
        private byte[] image;

        /// <summary>
        /// Throws before parsing if the file cannot hold a header. A file with exactly 13 bytes
        /// gives an empty image, which passes only if the header states length 0 and a CRC equal to
        /// the CRC of no bytes.
        /// </summary>
        public FirmwareFile(byte[] content)
        {
            if (content.Length < FirmwareHeader.SIZE)
                throw new System.IO.InvalidDataException("File is shorter than its header");
            header.type = (COM_FTYPE)content[0];
            header.version = readUInt32(content, 1);
            header.length = readUInt32(content, 5);
            header.crc = readUInt32(content, 9);
            image = new byte[content.Length - FirmwareHeader.SIZE];
            Array.Copy(content, FirmwareHeader.SIZE, image, 0, image.Length);
            // The type is checked only after the image is copied, so the exception message can
            // show the raw type byte.
            if (header.type != COM_FTYPE.FILETYPE_FIRMWARE && header.type != COM_FTYPE.FILETYPE_BOOTLOADER)
                throw new System.IO.InvalidDataException("Unknown image type " + content[0]);
            if (header.length != image.Length || header.crc != crc32.Crc32_CalcBuf(image, 0, (uint)image.Length))
                throw new System.IO.InvalidDataException("Header does not match the image (length or CRC)");
        }

        /// <summary>
        /// Big-endian read of four bytes starting at index. Example: 00 00 01 02 gives 258.
        /// </summary>
        private static UInt32 readUInt32(byte[] b, int index)
        {
            return (UInt32)((b[index] << 24) | (b[index + 1] << 16) | (b[index + 2] << 8) | b[index + 3]);
        }

        /// <summary>
        /// Block n: its 3-byte big-endian image offset, then up to 128 image bytes. Null past the
        /// end of the image or for another type.
        /// </summary>
        public ByteData getBlock(COM_FTYPE type, UInt16 n)
        {
            // Block n starts at n*128. For example, block 2 starts at offset 256, sent as 00 01
            // 00, and the last block may be shorter than 128 bytes.
            int offset = n * BLOCKSIZE;
            if (type != fileType || offset >= image.Length)
                return null;
            int count = Math.Min(BLOCKSIZE, image.Length - offset);
            byte[] data = new byte[3 + count];
            data[0] = (byte)(offset >> 16);
            data[1] = (byte)(offset >> 8);
            data[2] = (byte)offset;
            Array.Copy(image, offset, data, 3, count);
            return new ByteData() { data = data };
        }
    }
}
