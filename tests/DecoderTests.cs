/*
 * Checks the reply decoders directly with byte arrays and version strings, with no unit or window
 * involved.
 */
using System;
using Xunit;

namespace velvitra.Tests
{
    /// <summary>
    /// The first commit's decoders of the unit's replies.
    /// </summary>
    public class DecoderTests
    {
        [Fact]
        public void VerifyResponseNeedsTenBytesAndFlagsOfOne()
        {
            verifyResponsePacket vr = new verifyResponsePacket();
            // The test expects flag byte 1 to give blOK, bytes 0,0,1,2 to give 258, flag byte 2 to
            // leave fwOK false and bytes 1,2,3,4 to give 0x01020304. Lengths 9 and 11 and null are
            // refused.
            Assert.True(vr.decode(new byte[] { 1, 0, 0, 1, 2, 2, 1, 2, 3, 4 }));
            Assert.True(vr.blOK);
            Assert.Equal(258u, vr.blVersion);
            Assert.False(vr.fwOK);
            Assert.Equal(0x01020304u, vr.fwVersion);
            Assert.False(vr.decode(new byte[9]));
            Assert.False(vr.decode(new byte[11]));
            Assert.False(vr.decode(null));
        }

        [Fact]
        public void EraseResponseAcceptsOneByteNamingAnImageType()
        {
            eraseResponsePacket erp = new eraseResponsePacket();
            Assert.True(erp.decode(new byte[] { 2 }));
            Assert.Equal(COM_FTYPE.FILETYPE_BOOTLOADER, erp.filetype);
            Assert.False(erp.decode(new byte[] { 3 }));
            // A refused type is still stored in filetype, as this cast check after the false
            // result shows.
            Assert.Equal(3, (int)erp.filetype);
            Assert.False(erp.decode(new byte[] { 0 }));
            Assert.False(erp.decode(new byte[] { 1, 1 }));
            Assert.False(erp.decode(null));
        }

        [Fact]
        public void ModemFirmwareVersionHasThreePartsWithADottedMiddle()
        {
            modemFirmware fw = new modemFirmware();
            Assert.True(fw.parseString("02.000_01.002.03_05"));
            Assert.Equal(2f, fw.modemRevision);
            // The dotted middle 01.002.03 is expected as 1000203. A non-numeric part there throws
            // FormatException rather than returning false.
            Assert.Equal(1000203d, fw.applicationRevision);
            Assert.Equal(5f, fw.SoftwareVersion);
            Assert.False(fw.parseString("02.000_01.002.03"));
            Assert.False(fw.parseString("02.000_01.002_05"));
            Assert.Throws<FormatException>(() => fw.parseString("02.000_01.x.03_05"));
        }
    }
}
