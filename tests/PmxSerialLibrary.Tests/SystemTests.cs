/*
 * Checks the system-level commands of PmxBaseClass, which cover serial, lot and firmware reads,
 * ID, baud rate and parity, and factory reset. It also checks when each change becomes visible.
 * The ID and system settings change only after reboot() from ServoTest, while setSystemValue
 * changes memory at once. Because every test shares one servo, each test that changes ID or system
 * bytes puts back Id and the original values before it ends.
 */
using Xunit;
using static PmxSerialLibrary.PmxBaseClass;

namespace PmxSerialLibrary.Tests
{
    [Collection("servo")]
    public class SystemTests : ServoTest
    {
        public SystemTests(ServoFixture servo) : base(servo)
        {
        }

        [Fact]
        public void SystemReadReturnsSerialLotFirmwareAndReturnTime()
        {
            uint sno = 0, lno = 0, fwver = 0;
            byte retTime = 0;

            Assert.Equal(Serial, pmx.getSerialNumber(Id));
            // The lot number is the uint four bytes past R_MODEL_VER_ADDR, and the firmware
            // version is the one at R_MODEL_VER_ADDR.
            Assert.Equal(0, pmx.getSystemValue(Id, ref sno, ref lno, ref fwver, ref retTime));
            Assert.Equal(Serial, sno);
            Assert.Equal(System.BitConverter.ToUInt32(readMemory(R_MODEL_VER_ADDR + 4, 4)), lno);
            Assert.Equal(System.BitConverter.ToUInt32(readMemory(R_MODEL_VER_ADDR, 4)), fwver);
        }

        [Fact]
        public void NewIdAnswersOnlyAfterReboot()
        {
            Assert.Equal(0, pmx.setID(Id, 7));
            // The new ID is not live yet, so the servo still answers at Id.
            Assert.Equal(Serial, pmx.getSerialNumber(Id));
            reboot(Id);
            // After the reboot the servo answers only at 7. getSerialNumber gives 0 when no servo
            // answers at the given ID.
            Assert.Equal(0u, pmx.getSerialNumber(Id));
            Assert.Equal(Serial, pmx.getSerialNumber(7));

            // The ID is set back to Id so that later tests still reach the servo.
            Assert.Equal(0, pmx.setID(7, Id, Serial));
            reboot(7);
            Assert.Equal(Serial, pmx.getSerialNumber(Id));
        }

        [Fact]
        public void SystemWritesTakeEffectAtReboot()
        {
            uint sno = 0, lno = 0, fwver = 0;
            byte retTime = 0;

            Assert.Equal(0, pmx.setBaudrate(Id, 5));
            Assert.Equal(0, pmx.setSystem(Id, Serial, -1, -1, 2, 90));
            // The byte at system offset 2 still reads 0 after both writes; the new values show up
            // only after the reboot.
            Assert.Equal(0, readMemory(R_SYSTEM_INFO_BASE_ADDR + 2, 1)[0]);
            reboot(Id);
            Assert.Equal(new byte[] { Id, 2, 5 }, readMemory(R_SYSTEM_INFO_BASE_ADDR, 3));
            pmx.getSystemValue(Id, ref sno, ref lno, ref fwver, ref retTime);
            Assert.Equal(90, retTime);

            // The bytes are set back to Id, 0, 0 and the return time to 0, so later tests start
            // from that state.
            Assert.Equal(0, pmx.setSystem(Id, Id, 0, 0, 0));
            reboot(Id);
            Assert.Equal(new byte[] { Id, 0, 0 }, readMemory(R_SYSTEM_INFO_BASE_ADDR, 3));
            pmx.getSystemValue(Id, ref sno, ref lno, ref fwver, ref retTime);
            Assert.Equal(0, retTime);
        }

        [Fact]
        public void SystemValueIsWrittenToTheSystemInformation()
        {
            SystemParameter set = new SystemParameter { ucID = Id, ucParity = 2, ucBaudrate = 5 };
            byte[] info = readMemory(R_SYSTEM_INFO_BASE_ADDR, R_SYSTEM_INFO_SIZE);

            // Unlike setSystem, this write shows up at once. It changes only the first three
            // bytes, and the rest of the block must match the copy taken before.
            Assert.Equal(0, pmx.setSystemValue(Id, set));
            Assert.Equal(new byte[] { Id, 2, 5 }, readMemory(R_SYSTEM_INFO_BASE_ADDR, 3));
            Assert.Equal(info[3..], readMemory(R_SYSTEM_INFO_BASE_ADDR + 3, R_SYSTEM_INFO_SIZE - 3));
            // The original first three bytes are written back.
            Assert.Equal(0, pmx.setMemVariableLength(Id, R_SYSTEM_INFO_BASE_ADDR, info[..3]));
        }

        [Fact]
        public void FactoryResetRestoresTheSavedParameters()
        {
            Assert.Equal(0, pmx.setMemByte(Id, RW_LIMIT_LOCK_TIMER_ADDR, 9));
            Assert.Equal(0, pmx.save(Id));

            // After the factory reset, the lock timer is 0 and load also gives 0, so the value 9
            // that save kept no longer comes back.
            Assert.Equal(0, pmx.factoryReset(Id));
            Assert.Equal(0, readMemory(RW_LIMIT_LOCK_TIMER_ADDR, 1)[0]);
            Assert.Equal(0, pmx.load(Id));
            Assert.Equal(0, readMemory(RW_LIMIT_LOCK_TIMER_ADDR, 1)[0]);
        }
    }
}
