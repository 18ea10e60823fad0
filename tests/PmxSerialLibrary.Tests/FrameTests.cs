using System.Text;
using Xunit;

namespace PmxSerialLibrary.Tests
{
    /// <summary>
    /// The frame rules every command rests on: the CRC and the byte layout of memory frames.
    /// </summary>
    public class FrameTests
    {
        [Fact]
        public void CrcOfTheCheckStringIs31C3LowByteFirst()
        {
            // The two trailing zero bytes are room for the CRC, which is computed over the first
            // nine bytes. 0x31C3 is the known CRC-16/XMODEM check value for "123456789", and it is
            // stored low byte first.
            byte[] frame = Encoding.ASCII.GetBytes("123456789\0\0");

            new PmxCmdClass().setCRCCCITT(ref frame);

            Assert.Equal(new byte[] { 0xC3, 0x31 }, frame[9..]);
        }

        [Fact]
        public void MemoryReadFrameCarriesAddressCountAndExpectsTheData()
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxPrivateCmdClass().configReadCmd(1, 2000, 28);

            // Address 2000 = 0x07D0 goes out low byte first (D0 07), then the count 28. The length
            // byte 11 counts the whole frame including the CRC. The reply is expected to be 8
            // frame bytes plus the 28 data bytes.
            Assert.Equal(new byte[] { 0xFD, 0xFD, 1, 11, 0xE0, 0, 0xD0, 0x07, 28, 0xC2, 0x3E }, sdat.sendData);
            Assert.Equal(11, sdat.sendLength);
            Assert.Equal(8 + 28, sdat.receiveLength);
        }

        [Fact]
        public void MemoryWriteFrameCarriesAddressAndData()
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxPrivateCmdClass().configWriteCmd(1, 3000, new byte[] { 0x11, 0x22 });

            // Address 3000 = 0x0BB8 is sent as B8 0B, and the data follows it. The length is 10 +
            // 2 data bytes = 12.
            Assert.Equal(new byte[] { 0xFD, 0xFD, 1, 12, 0xE1, 0, 0xB8, 0x0B, 0x11, 0x22, 0x75, 0x92 }, sdat.sendData);
            Assert.Equal(12, sdat.sendLength);
        }
    }
}
