using Xunit;

namespace PmxSerialLibrary.Tests
{
    [Collection("servo")]
    public class ErrorPathTests : ServoTest
    {
        public ErrorPathTests(ServoFixture servo) : base(servo)
        {
        }

        [Fact]
        public void CallsToAnIdNoServoHasGiveANonzeroStatus()
        {
            PmxCmdClass.PmxReceiveMotorDatas ret = new PmxCmdClass.PmxReceiveMotorDatas();
            byte dat = 0;

            // ID 9 answers nothing here, so every call must return a nonzero status, except
            // getSerialNumber, which reports no answer as 0.
            Assert.NotEqual(0, pmx.getPosition(9, ref ret));
            Assert.NotEqual(0, pmx.setMemByte(9, 0, 1));
            Assert.NotEqual(0, pmx.setSystemValue(9, new PmxBaseClass.SystemParameter()));
            Assert.Equal(0u, pmx.getSerialNumber(9));
            Assert.NotEqual(0, maintenance.getConfigMemByte(9, 2000, ref dat));
        }

        [Fact]
        public void OpenOnAPortThatDoesNotExistReturnsFalse()
        {
            serial.Close();
            // Opening a port that does not exist must fail and leave the port closed. The real
            // port is then reopened so the later tests in the collection still have a link.
            Assert.False(serial.Open(servo.HostPort + "-missing", 115200));
            Assert.False(serial.isOpen());
            Assert.True(serial.Open(servo.HostPort, 115200));
        }

        [Fact]
        public void SystemWritesWithAWrongSerialNumberAreRefused()
        {
            // Serial + 1 never matches this servo, so both writes are refused. System writes only
            // land at reboot, so the reboot shows that nothing was stored.
            Assert.NotEqual(0, pmx.setSystem(Id, Serial + 1, 7, -1, -1, -1));
            Assert.NotEqual(0, pmx.setID(Id, 7, Serial + 1));
            reboot(Id);
            Assert.Equal(Serial, pmx.getSerialNumber(Id));
        }

        [Fact]
        public void ReadOutsideTheMemoryMapIsRefusedAndLeavesTheBuffer()
        {
            byte[] dat = { 1, 2, 3, 4, 5, 6, 7, 8 };

            // An eight-byte read from 4090 falls outside the map. A refused read must leave the
            // caller's buffer as it was.
            Assert.NotEqual(0, pmx.getMemVariableLength(Id, 4090, ref dat));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, dat);
        }
    }
}
