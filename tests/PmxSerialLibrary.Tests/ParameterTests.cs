/*
 * Writes and reads the servo's parameter blocks through PmxBaseClass: PID and deadband, mixing,
 * limits, status, servo and PWM control, present values, device info, raw memory and save/load.
 * Where no setter is used, a block is filled with distinct raw bytes through setMemVariableLength.
 * The typed getter must then pull each field from the right offset, little-endian, and the worked
 * numbers in the assertions trace which bytes land where. The last test uses PmxPrivateBaseClass
 * to make the servo send a frame unasked.
 */
using System.Linq;
using System.Text;
using Xunit;
using static PmxSerialLibrary.PmxBaseClass;

namespace PmxSerialLibrary.Tests
{
    [Collection("servo")]
    public class ParameterTests : ServoTest
    {
        public ParameterTests(ServoFixture servo) : base(servo)
        {
        }

        [Fact]
        public void PositionGainsReadBackThroughTheMotorControlParameters()
        {
            MotorControlParameter ret = new MotorControlParameter();
            ret.init();

            // The array overload and the three-argument overload both write the position gains,
            // and both must read back as PidBuff[0].
            Assert.Equal(0, pmx.setPositionPID(Id, new uint[] { 11, 22, 33 }));
            Assert.Equal(0, pmx.getMotorControl(Id, ref ret));
            Assert.Equal(new uint[] { 11, 22, 33 }, new[] { ret.PidBuff[0].Kp, ret.PidBuff[0].Ki, ret.PidBuff[0].Kd });
            // Different values from the first write show that this second write is the one that
            // took effect.
            Assert.Equal(0, pmx.setPositionPID(Id, 44, 55, 66));
            Assert.Equal(0, pmx.getMotorControl(Id, ref ret));
            Assert.Equal(new uint[] { 44, 55, 66 }, new[] { ret.PidBuff[0].Kp, ret.PidBuff[0].Ki, ret.PidBuff[0].Kd });
        }

        [Fact]
        public void MotorControlParametersRoundTrip()
        {
            MotorControlParameter set = new MotorControlParameter();
            MotorControlParameter ret = new MotorControlParameter();
            set.init();
            ret.init();
            // Each of the four entries gets distinct values so that a swapped or shifted entry
            // fails. For example, entry 2 gets Kp 102, Ki 202, Kd 302, Ku 402 and deadband -12.
            for (int i = 0; i < 4; i++)
            {
                set.PidBuff[i] = new MotorControlParameter.Pid { Kp = (uint)(100 + i), Ki = (uint)(200 + i), Kd = (uint)(300 + i), Ku = (uint)(400 + i) };
                set.DeadBand[i] = (short)(-10 - i);
            }

            Assert.Equal(0, pmx.setMotorControl(Id, set));
            Assert.Equal(0, pmx.getMotorControl(Id, ref ret));
            Assert.Equal(set.PidBuff, ret.PidBuff);
            Assert.Equal(set.DeadBand, ret.DeadBand);
        }

        [Fact]
        public void MixingEntriesAreReadFromTheirOffsets()
        {
            MixingParameter ret = new MixingParameter();
            ret.init();
            // The byte at offset k holds k + 1, so a field's value gives away the offset it came
            // from.
            byte[] block = Enumerable.Range(0, 24).Select(i => (byte)(i + 1)).ToArray();

            Assert.Equal(0, pmx.setMemVariableLength(Id, RW_MIXING_BACE_ADDR, block));
            Assert.Equal(0, pmx.getMixingBuff(Id, ref ret));
            // Adrres reads 13, so entry 2 starts at offset 12. Value is the little-endian word at
            // offsets 13–14 (14 + 15·256 = 3854), and Gain is the word at offsets 15–16 (4368).
            Assert.Equal(13, ret.MiningBuff[2].Adrres);
            Assert.Equal(14 + 15 * 256, ret.MiningBuff[2].Value);
            Assert.Equal(16 + 17 * 256, ret.MiningBuff[2].Gain);
        }

        [Fact]
        public void LimitParametersRoundTrip()
        {
            LimitParameter set = new LimitParameter();
            LimitParameter ret = new LimitParameter();
            set.init();
            ret.init();
            // All seven limit entries differ, for example entry 3 is Value 1003 and OutPut -4, so
            // the whole-array comparison catches a misplaced entry.
            for (int i = 0; i < 7; i++)
            {
                set.LimitBuff[i] = new LimitParameter.Limit { Value = (short)(1000 + i), OutPut = (short)(-1 - i) };
            }
            set.SetLimitBuff = new short[] { 7, 8, 9 };
            set.PwmValueMax = 950;
            set.LockTime = 30;
            set.LockValue = 40;
            set.LockOutPut = 50;

            Assert.Equal(0, pmx.setLimitBuff(Id, set));
            Assert.Equal(0, pmx.getLimitBuff(Id, ref ret));
            Assert.Equal(set.LimitBuff, ret.LimitBuff);
            Assert.Equal(set.SetLimitBuff, ret.SetLimitBuff);
            // The four scalar fields follow the arrays and are compared as one array of shorts.
            Assert.Equal(new short[] { 950, 30, 40, 50 }, new[] { ret.PwmValueMax, ret.LockTime, ret.LockValue, ret.LockOutPut });
        }

        [Fact]
        public void StatusInfoIsReadFromTheStatusBlock()
        {
            StatusValue ret = new StatusValue();

            // Bytes 1, 2 and 3 become the three status bytes. The zero at offset 3 is not among
            // the checked fields. 0x34, 0x12 is read little-endian as uiErrorAdres 0x1234.
            Assert.Equal(0, pmx.setMemVariableLength(Id, R_STATUS_BASE_ADDR, new byte[] { 1, 2, 3, 0, 0x34, 0x12 }));
            Assert.Equal(0, pmx.getStatusInfo(Id, ref ret));
            Assert.Equal(new[] { 1, 2, 3, 0x1234 }, new[] { ret.ucStatus, ret.ucSystemError, ret.ucMotorError, (int)ret.uiErrorAdres });
        }

        [Fact]
        public void ServoAndPwmControlAreReadFromTheirBlocks()
        {
            ServoControlParameter servoRet = new ServoControlParameter();
            PwmControlParameter pwmRet = new PwmControlParameter();

            // The servo block is laid out as three mode bytes, frequency 0x2710 = 10000, PWM mode
            // 4, then 0x012C = 300 and 0x0190 = 400.
            Assert.Equal(0, pmx.setMemVariableLength(Id, RW_SERVO_BACE_ADDR, new byte[] { 1, 2, 3, 0x10, 0x27, 4, 0x2C, 0x01, 0x90, 0x01 }));
            // Eight little-endian unsigned words, 1000 through 1007, are written to the start of
            // the sub-command block.
            Assert.Equal(0, pmx.setMemVariableLength(Id, RW_SUBCOM_BACE_ADDR, Enumerable.Range(0, 8).SelectMany(i => System.BitConverter.GetBytes((ushort)(1000 + i))).ToArray()));
            Assert.Equal(0, pmx.getServoControl(Id, ref servoRet));
            Assert.Equal(0, pmx.getPwmControl(Id, ref pwmRet));
            Assert.Equal(new[] { 1, 2, 3, 10000, 4, 300, 400 }, new[] { servoRet.ucRunMode, servoRet.ucTrajectory, servoRet.ucMotionMode, servoRet.uiPwmFrequency, servoRet.ucPwmMode, servoRet.uigrw_usSF, (int)servoRet.uigrw_usDF });
            Assert.Equal(new[] { 1000, 1001, 1002, 1003, 1003, 1004, 1005, 1006, 1007 }, new[] { pwmRet.uiPwmMin, pwmRet.uiPwmMax, pwmRet.uiPwmCentor, pwmRet.uiPwmMode, pwmRet.uiPwmChange1, pwmRet.uiPwmChange2, pwmRet.uiPwmChange3, pwmRet.ucDefsultStret, (int)pwmRet.ucDefsultSpeed });
        }

        [Fact]
        public void PresentValueReadsTheWholeBlock()
        {
            PresentValue ret = new PresentValue();
            // The block is ten shorts 1 to 10, then the int -100000, then the byte 5, which makes
            // 25 bytes in all.
            byte[] block = Enumerable.Range(0, 10).SelectMany(i => System.BitConverter.GetBytes((short)(i + 1)))
                .Concat(System.BitConverter.GetBytes(-100000)).Concat(new byte[] { 0x05 }).ToArray();

            Assert.Equal(0, pmx.setMemVariableLength(Id, R_PRESENTVALUE_BASE_ADDR, block));
            Assert.Equal(0, pmx.getPresentValue(Id, ref ret));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, new[] { ret.lPosition, ret.lSpeed, ret.iCurrent, ret.iTorque, ret.iPwme, ret.iMotorTemp, ret.iCpuTemp, ret.iInputVolt, ret.iWorkingTime, ret.iEncoderValue });
            Assert.Equal(-100000, ret.lEncoderCount);
            Assert.Equal(5, ret.ucHallICState);
        }

        [Fact]
        public void DeviceInfoGivesModelNameAndVersion()
        {
            PmxDeviceDatas ret = new PmxDeviceDatas();
            ret.init();

            Assert.Equal(0, pmx.getDeviceInfo(Id, ref ret));
            // The model name comes back as the raw bytes held at R_MODEL_NAME_ADDR, and those
            // bytes must read as ASCII starting with "SERVO".
            Assert.Equal(readMemory(R_MODEL_NAME_ADDR, R_MODEL_NAME_SIZE), ret.aModelName);
            Assert.StartsWith("SERVO", Encoding.ASCII.GetString(ret.aModelName));
            Assert.Equal(System.BitConverter.ToUInt32(readMemory(R_MODEL_VER_ADDR, 4)), ret.ulModel_Ver);
        }

        [Fact]
        public void MemoryWritesReadBack()
        {
            byte[] dat = new byte[3];
            byte b = 0;
            short word = 0;
            int dword = 0;

            Assert.Equal(0, pmx.setMemByte(Id, RW_SERVO_BACE_ADDR, 0x5A));
            // Together with the byte above, memory from the base holds 5A A5 3C 81.
            Assert.Equal(0, pmx.setMemVariableLength(Id, RW_SERVO_BACE_ADDR + 1, new byte[] { 0xA5, 0x3C, 0x81 }));
            // The length of dat sets how many bytes are read, so only the first three come back.
            Assert.Equal(0, pmx.getMemVariableLength(Id, RW_SERVO_BACE_ADDR, ref dat));
            Assert.Equal(new byte[] { 0x5A, 0xA5, 0x3C }, dat);

            Assert.Equal(0, pmx.getMemByte(Id, RW_SERVO_BACE_ADDR, ref b));
            // A word read from base + 1 takes A5, 3C little-endian and gives 0x3CA5.
            Assert.Equal(0, pmx.getMemInt162(Id, RW_SERVO_BACE_ADDR + 1, ref word));
            Assert.Equal(0, pmx.getMemInt32(Id, RW_SERVO_BACE_ADDR, ref dword));
            Assert.Equal(0x5A, b);
            Assert.Equal(0x3CA5, word);
            // All four bytes read as an int give 0x813CA55A. The top bit is set, so the literal
            // needs unchecked to fit an int.
            Assert.Equal(unchecked((int)0x813CA55A), dword);
            Assert.Equal(new byte[] { 0x5A, 0xA5, 0x3C, 0x81 }, readMemory(RW_SERVO_BACE_ADDR, 4));
        }

        [Fact]
        public void LoadRestoresWhatSaveKept()
        {
            Assert.Equal(0, pmx.setMemByte(Id, RW_SUBCOM_BACE_ADDR, 21));
            // save keeps 21. The later write of 22 changes only the live memory, and load brings
            // 21 back.
            Assert.Equal(0, pmx.save(Id));
            Assert.Equal(0, pmx.setMemByte(Id, RW_SUBCOM_BACE_ADDR, 22));
            Assert.Equal(22, readMemory(RW_SUBCOM_BACE_ADDR, 1)[0]);

            Assert.Equal(0, pmx.load(Id));
            Assert.Equal(21, readMemory(RW_SUBCOM_BACE_ADDR, 1)[0]);
        }

        [Fact]
        public void ReceivingWaitTakesAFrameTheServoSendsByItself()
        {
            byte[] dat = new byte[10];

            // After the correction start, the servo sends a frame without being asked, and
            // ReceivingWait must pick it up.
            Assert.Equal(0, maintenance.setCorrectioStart(Id, 3));
            Assert.Equal(0, pmx.ReceivingWait(ref dat, 10));
            // Only the first eight bytes are compared. They carry Id and the 3 passed to
            // setCorrectioStart.
            Assert.Equal(new byte[] { 0xFC, 0xFC, Id, 10, 0xFA, 0, 3, 0 }, dat[..8]);
            // No second frame follows, so the next wait returns -1.
            Assert.Equal(-1, pmx.ReceivingWait(ref dat, 10));
        }
    }
}
