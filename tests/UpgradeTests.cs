/*
 * Builds firmware and bootloader image files (a 13-byte header followed by the image) and drives a
 * full upgrade through the window. The bootloader image must be written before the firmware, and
 * the main worker must resume afterwards. FirmwareFile is also tested directly: header parsing,
 * splitting into offset-tagged blocks, and rejecting bad images, both directly and when opened in
 * the window.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace velvitra.Tests
{
    /// <summary>
    /// Job 10: firmware and bootloader images written through the unit's bootloader.
    /// </summary>
    public class UpgradeTests
    {
        /// <summary>
        /// An image file: the 13-byte header, then the image.
        /// </summary>
        static byte[] Image(COM_FTYPE type, uint version, int length, uint? crc = null)
        {
            // Byte i is the low byte of i*13, so every position has a predictable value. For
            // example, image[1] is 13 and image[128] is the low byte of 1664.
            byte[] image = Enumerable.Range(0, length).Select(i => (byte)(i * 13)).ToArray();
            // When no crc is passed, the real CRC-32 of the image is used. Passing one lets a test
            // build a header that does not match its image.
            FirmwareHeader header = new FirmwareHeader() { type = type, version = version, length = (uint)length, crc = crc ?? crc32.Crc32_CalcBuf(image, 0, (uint)length) };
            return header.toByteArray().Concat(image).ToArray();
        }

        static string Save(byte[] content)
        {
            // GetTempFileName creates an empty file, which is then overwritten with the image.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public void BootloaderImageGoesFirstThenFirmwareAndTheMainWorkerResumes()
        {
            using (Unit unit = new Unit())
            using (Window window = TestModeTests.OpenInTestMode())
            {
                window.Click("buttonUpgrade");
                Assert.True(window.Visible("panelUpgrade"));
                window.Do(f => f.openImage(Save(Image(COM_FTYPE.FILETYPE_FIRMWARE, 0x02000100, 1000)), false));
                window.Do(f => f.openImage(Save(Image(COM_FTYPE.FILETYPE_BOOTLOADER, 0x01050000, 300)), true));
                Assert.EndsWith("FILETYPE_FIRMWARE 2.0.1.0", window.Text("labelFirmwareImage"));
                Assert.EndsWith("FILETYPE_BOOTLOADER 1.5.0.0", window.Text("labelBootloaderImage"));
                window.Click("buttonUpgradeStart");
                // The upgrade worker is waiting for a boot at this point, so the power cycle is
                // only done afterwards; this lets the unit's restart be caught by the upgrade
                // worker.
                window.WaitFor(() => window.Text("textBoxDebug").Contains("Waiting for device to startup"), "the upgrade worker");
                unit.PowerCycle();
                // This wait is given a longer limit, 90, than the other waits, because both images
                // are written in it.
                window.WaitFor(() => window.Text("textBoxDebug").Contains("No Update needed."), "the upgrade done", 90);

                string log = window.Text("textBoxDebug");
                int bootloader = log.IndexOf("Bootloader Update started..."), firmware = log.IndexOf("Firmware Update started...");
                // The whole log is passed as the message so that a failure shows what actually
                // happened.
                Assert.True(bootloader >= 0 && firmware > bootloader, log);
                Assert.Contains("Bootloader: Integrity=OK, version=1.5.0.0\r\nFirmware: Integrity=OK, version=2.0.1.0\r\nNo Update needed.", log);
                Assert.DoesNotContain("Packet frame error", log);

                window.Click("buttonUpgradeStop");
                window.WaitFor(() => window.Text("textBoxDebug").Contains("Upgrade Stopped"), "the upgrade stopped");
                // After the stop, the normal worker has to reconnect by itself and bring the state
                // back to TestMode.
                window.WaitFor(() => window.Text("labelState") == "TestMode", "the main worker back in test mode");
            }
        }

        [Fact]
        public void ImageHeaderMustMatchAndBlocksCarryTheirOffset()
        {
            FirmwareFile file = new FirmwareFile(Image(COM_FTYPE.FILETYPE_FIRMWARE, 0x01020304, 1000));
            Assert.Equal(0x01020304u, file.version);
            // The parsed header is written back out and must equal the first 13 bytes of the file,
            // that is, the header exactly.
            Assert.Equal(Image(COM_FTYPE.FILETYPE_FIRMWARE, 0x01020304, 1000).Take(13), file.header.toByteArray());
            ByteData first = file.getBlock(COM_FTYPE.FILETYPE_FIRMWARE, 0), second = file.getBlock(COM_FTYPE.FILETYPE_FIRMWARE, 1), last = file.getBlock(COM_FTYPE.FILETYPE_FIRMWARE, 7);
            // Each block starts with a 3-byte big-endian offset into the image, followed by up to
            // 128 image bytes. Block 0 is 0,0,0 then image[0]=0 and image[1]=13, which gives
            // 3+128=131 bytes.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 13 }, first.data.Take(5));
            Assert.Equal(131, first.data.Length);
            Assert.Equal(new byte[] { 0, 0, 128, unchecked((byte)(128 * 13)) }, second.data.Take(4));
            // Block 7 carries offset 0x000380 = 896. It holds the remaining 1000-896=104 bytes,
            // giving 107 bytes in all. Block 8 would start at 1024, past the end, so it is null.
            Assert.Equal(new byte[] { 0, 3, 128 }, last.data.Take(3));
            Assert.Equal(3 + 1000 - 896, last.data.Length);
            Assert.Null(file.getBlock(COM_FTYPE.FILETYPE_FIRMWARE, 8));
            // Asking for bootloader blocks from a firmware file gives null rather than data.
            Assert.Null(file.getBlock(COM_FTYPE.FILETYPE_BOOTLOADER, 0));

            // The four rejected inputs are a CRC that does not match, an image cut short of the
            // length in its header, an unknown type value 3, and a file shorter than the header.
            Assert.Throws<InvalidDataException>(() => new FirmwareFile(Image(COM_FTYPE.FILETYPE_FIRMWARE, 1, 100, 12345)));
            Assert.Throws<InvalidDataException>(() => new FirmwareFile(Image(COM_FTYPE.FILETYPE_FIRMWARE, 1, 100).Take(100).ToArray()));
            Assert.Throws<InvalidDataException>(() => new FirmwareFile(Image((COM_FTYPE)3, 1, 100)));
            Assert.Throws<InvalidDataException>(() => new FirmwareFile(new byte[5]));
            using (Window window = new Window())
            {
                // When a bad file is opened from the window, the error appears in labelStatus and
                // the firmware slot stays empty instead of holding the rejected image.
                window.Do(f => f.openImage(Save(Image(COM_FTYPE.FILETYPE_FIRMWARE, 1, 100, 12345)), false));
                Assert.StartsWith("Error: Header does not match the image", window.Text("labelStatus"));
                Assert.Equal("No firmware image", window.Text("labelFirmwareImage"));
            }
        }
    }
}
