using System.Linq;
using Xunit;
using static PmxSerialLibrary.PmxPrivateBaseClass;

namespace PmxSerialLibrary.Tests
{
    [Collection("servo")]
    public class MaintenanceTests : ServoTest
    {
        public MaintenanceTests(ServoFixture servo) : base(servo)
        {
        }

        [Fact]
        public void EncoderOffsetsRoundTrip()
        {
            // 36 distinct values (7, 1007, ..., 35007), so a shifted or dropped entry fails the
            // compare.
            ushort[] set = Enumerable.Range(0, 36).Select(i => (ushort)(i * 1000 + 7)).ToArray();
            ushort[] ret = new ushort[36];
            // readMemory reads the same offset without the correction base. The snapshot proves
            // that the offsets land only in the correction area.
            byte[] user = readMemory(P_CORRECTION_ENC_OFFSET_ADDR, P_CORRECTION_ENC_OFFSET_SIZE);
            byte[] table = new byte[P_CORRECTION_ENC_OFFSET_SIZE];

            Assert.Equal(0, maintenance.setEncOffset(Id, set));
            Assert.Equal(0, maintenance.getEncOffset(Id, ref ret));
            Assert.Equal(set, ret);
            Assert.Equal(user, readMemory(P_CORRECTION_ENC_OFFSET_ADDR, P_CORRECTION_ENC_OFFSET_SIZE));
            Assert.Equal(0, maintenance.getMemVariableLength(Id, P_CORRECTION_VALUE_BASE_ADDR + P_CORRECTION_ENC_OFFSET_ADDR, ref table));
            // The table is stored as 36 little-endian ushorts at the correction base plus the
            // offset.
            Assert.Equal(set, Enumerable.Range(0, 36).Select(i => System.BitConverter.ToUInt16(table, i * 2)));
        }

        [Fact]
        public void CorrectionTablesRoundTrip()
        {
            CorrectionValue set = new CorrectionValue();
            CorrectionValue ret = new CorrectionValue();
            set.init();
            ret.init();
            set.uiAngleSprit = 1;
            set.uiCurrentOffSetValue = 2;
            set.uiTorqueCoefficient = 3;
            set.uiOffSetValue = 4;
            set.uiTorqueLowSpeed = 5;
            set.uiMinimumPercentage = 6;
            set.uiCalculationPercentage = 7;
            set.uiAdditionPercentage = 8;
            set.uiYobi = 9;
            set.uiTorqueOffset = Enumerable.Range(0, 20).Select(i => (ushort)(i + 100)).ToArray();
            set.uiEncOffset = Enumerable.Range(0, 360).Select(i => (ushort)(i * 97)).ToArray();

            Assert.Equal(0, maintenance.setCorrectionValue(Id, set));
            Assert.Equal(0, maintenance.getCorrectionValue(Id, ref ret));
            // A whole-value Assert.Equal compares array fields by reference. So the arrays are
            // checked element by element first, then shared, and only then is the rest compared.
            Assert.Equal(set.uiTorqueOffset, ret.uiTorqueOffset);
            Assert.Equal(set.uiEncOffset, ret.uiEncOffset);
            ret.uiTorqueOffset = set.uiTorqueOffset;
            ret.uiEncOffset = set.uiEncOffset;
            Assert.Equal(set, ret);
        }

        [Fact]
        public void ConfigValuesRoundTrip()
        {
            // Every field gets its own value, so two swapped fields break the round trip.
            Config_Value set = new Config_Value
            {
                uiMotorRatedVol = 1, uiMotorNoloadCur = 2, uiMotorNoloadSpd = 3, uiMotorRes = 4, uiMotorInrushTorque = 5,
                uiMotorInrushCurrent = 6, uiMotorDrvUFETDTime = 7, uiMotorDrvDFETDTime = 8, uiSenceShuntRes = 9,
                uiSenceShuntGain = 10, uMechanicalGearRatio = 11, uiMechanicalGearEffiency = 12, uiBrakeConrolPos = 13,
                uiBrakeConrolPower = 14,
            };
            Config_Value ret = new Config_Value();

            Assert.Equal(0, maintenance.setConfigValue(Id, set));
            Assert.Equal(0, maintenance.getConfigValue(Id, ref ret));
            Assert.Equal(set, ret);
        }

        [Fact]
        public void DeviceInfoIsReadFromTheDeviceArea()
        {
            DeviceInfo ret = new DeviceInfo();
            ret.init();
            byte[] lot = new byte[4];

            // Only the write date is written. The lot number is read raw first, so the test does
            // not depend on its value.
            Assert.Equal(0, maintenance.setMemVariableLength(Id, P_DEVICE_INFO_BASE_ADDR + P_DEVICE_WRITE_DATE_ADDR, System.BitConverter.GetBytes(20240131u)));
            Assert.Equal(0, maintenance.getMemVariableLength(Id, P_DEVICE_INFO_BASE_ADDR + P_DEVICE_LOT_NUMBER_ADDR, ref lot));
            Assert.Equal(0, maintenance.getDeviceInfo(Id, ref ret));
            Assert.Equal(20240131u, ret.ulWriteDate);
            Assert.Equal(System.BitConverter.ToUInt32(lot), ret.ulLotNumber);
            Assert.Equal((byte)'S', ret.aModelName[0]);
        }

        [Fact]
        public void LoadConfigRestoresWhatSaveConfigKept()
        {
            ushort dat = 0;

            // save keeps 0x1111. The later 0x2222 lives only in working memory until load brings
            // the saved copy back.
            Assert.Equal(0, maintenance.setConfigMemWord(Id, P_CONFIG_INFO_BASE_ADDR + 2, 0x1111));
            Assert.Equal(0, maintenance.saveConfig(Id));
            Assert.Equal(0, maintenance.setConfigMemWord(Id, P_CONFIG_INFO_BASE_ADDR + 2, 0x2222));
            Assert.Equal(0, maintenance.loadConfig(Id));
            Assert.Equal(0, maintenance.getConfigMemWord(Id, P_CONFIG_INFO_BASE_ADDR + 2, ref dat));
            Assert.Equal(0x1111, dat);
        }

        [Fact]
        public void SerialNumberWriteIsReadBack()
        {
            Assert.Equal(0, maintenance.setSerialNum(Id, 424242, 0));
            Assert.Equal(424242u, pmx.getSerialNumber(Id));
            // Put the fixture's serial back, because later tests address the servo with it.
            Assert.Equal(0, maintenance.setSerialNum(Id, Serial, 0));
            Assert.Equal(Serial, pmx.getSerialNumber(Id));
        }

        [Fact]
        public void InstallTakesBlocksAfterInstallStart()
        {
            byte[] block = Enumerable.Range(0, 128).Select(i => (byte)i).ToArray();

            // 128-byte blocks at offsets 0 and 128 are taken after InstallStart. A block sent with
            // the wrong serial is refused.
            Assert.Equal(0, maintenance.InstallStart(Id, Serial));
            Assert.Equal(0, maintenance.INSTALL(Id, Serial, 0, block));
            Assert.Equal(0, maintenance.INSTALL(Id, Serial, 128, block));
            Assert.NotEqual(0, maintenance.INSTALL(Id, Serial + 1, 256, block));
        }

        [Fact]
        public void CorrectionNoticeArrivesAfterCorrectionStart()
        {
            short opt = 0;

            // The servo sends the notice by itself. getCorrectiInfo takes no ID and must report
            // the option 2 that was sent.
            Assert.Equal(0, maintenance.setCorrectioStart(Id, 2));
            Assert.Equal(0, maintenance.getCorrectiInfo(ref opt));
            Assert.Equal(2, opt);
        }

        [Fact]
        public void CalibrationIsAccepted()
        {
            Assert.Equal(0, maintenance.Calibration(Id, 1));
        }

        [Fact]
        public void SerialNumberSearchFindsTheServo()
        {
            byte id = 0;
            uint sno = 0;

            // The search is given no ID. It must report the fixture's ID and serial.
            Assert.Equal(0, maintenance.p_PmxPrivateCmd.serialNoSearchSynchronize(ref id, ref sno));
            Assert.Equal(Id, id);
            Assert.Equal(Serial, sno);
        }

        [Fact]
        public void AllDataInitRestoresTheStartValues()
        {
            byte dat = 0;

            // 0x77 makes the reset visible: AllDataInit must bring this byte back to 0.
            Assert.Equal(0, maintenance.setConfigMemByte(Id, P_CORRECTION_VALUE_BASE_ADDR, 0x77));
            Assert.Equal(0, maintenance.AllDataInit(Id));
            Assert.Equal(0, maintenance.getConfigMemByte(Id, P_CORRECTION_VALUE_BASE_ADDR, ref dat));
            Assert.Equal(0, dat);
        }

        [Fact]
        public void ConfigMemoryReadsBackByByteWordAndBlock()
        {
            byte b = 0;
            ushort w = 0;
            byte[] block = new byte[4];

            // The byte, word and one-byte writes sit next to each other. The block read therefore
            // shows that the word is stored low byte first (EF BE).
            Assert.Equal(0, maintenance.setConfigMemByte(Id, P_CONFIG_INFO_BASE_ADDR, 0x81));
            Assert.Equal(0, maintenance.setConfigMemWord(Id, P_CONFIG_INFO_BASE_ADDR + 1, 0xBEEF));
            Assert.Equal(0, maintenance.setMemVariableLength(Id, P_CONFIG_INFO_BASE_ADDR + 3, new byte[] { 9 }));
            Assert.Equal(0, maintenance.getConfigMemByte(Id, P_CONFIG_INFO_BASE_ADDR, ref b));
            Assert.Equal(0, maintenance.getConfigMemWord(Id, P_CONFIG_INFO_BASE_ADDR + 1, ref w));
            Assert.Equal(0, maintenance.getMemVariableLength(Id, P_CONFIG_INFO_BASE_ADDR, ref block));
            Assert.Equal(0x81, b);
            Assert.Equal(0xBEEF, w);
            Assert.Equal(new byte[] { 0x81, 0xEF, 0xBE, 9 }, block);
        }
    }
}
