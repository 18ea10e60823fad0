/*
 * Maps a device's numbered memory (the EEPROM layout of PID gains, dead bands, limits, servo, PWM,
 * mixing and model data, plus live present values and status) onto C# constants and structs, and
 * exposes per-device calls that all go through one shared PmxCmdClass instance. Block readers
 * request a span from a base address with memReadSynchronize, check the returned status, and then
 * decode fields at offsets from that base with BitConverter. Block writers concatenate the same
 * fields in the same order and widths and send them in one memWriteSynchronize call. Motor
 * commands build a PmxSendMotorDatas and pass it to motorWriteSynchronize or motorReadSynchronize,
 * then hand back the reply's status. Most system-level writes (ID, baud rate, factory reset,
 * reboot) first read the device's serial number with systemReadSynchronize and pass it to the
 * write that follows. Structs that hold arrays must have init() called before they are filled, and
 * a status of 0 is treated as success wherever one is checked.
 */
using System;
using System.Linq;
using System.Text;

namespace PmxSerialLibrary
{
    /// <summary>
    /// Holds the memory map as constants alongside the command wrappers; every wrapper uses the
    /// single p_PmxCmdClass instance, so all calls made through one PmxBaseClass share it.
    /// </summary>
    public class PmxBaseClass
    {
        //EEPROM Memory Map
        //                             size,Add,End
        public const int R_DEVICE_INFO_ADDR = 0x100;
        public const int R_DEVICE_INFO_SIZE = 48;

        public const int RW_MEMORY_SIZE= 0xC0;
        //PID COntrol Parameter
        public const int RW_PID_SIZE = 16;
        public const int RW_PID_BASE_ADDR = 0;
        public const int RW_PID_POSITION_ADDR = 0;
        public const int RW_PID_SPEED_ADDR = RW_PID_POSITION_ADDR + RW_PID_SIZE; //16
        public const int RW_PID_CURRENT_ADDR = RW_PID_SPEED_ADDR + RW_PID_SIZE; //32
        public const int RW_PID_TOUQUE_ADDR = RW_PID_CURRENT_ADDR + RW_PID_SIZE; //48
 
        //DearBand 
        public const int RW_DEADBAND_SIZE = 8;
        /// <summary>
        /// The eight bytes at 64 hold four 2-byte dead-band values, one per PID block, and end at
        /// 71 just before the center offset.
        /// </summary>
        public const int RW_DEADBAND_ADDR = 0x40; //64

        /// <summary>
        /// The center offset is two bytes wide, which is why the reverse setting follows at 74.
        /// </summary>
        public const int RW_SYSTEM_CENTEROFFSET_ADDR = RW_DEADBAND_ADDR + RW_DEADBAND_SIZE; //72

        /// <summary>
        /// The reverse setting also takes two bytes, so the limit area begins at 76.
        /// </summary>
        public const int RW_SYSTEM_REVERSE_ADDR = RW_SYSTEM_CENTEROFFSET_ADDR + 2; //74
        //Limmit Parameters
        public const int RW_LIMIT_SIZE = 4;
        /// <summary>
        /// Eight 4-byte limit slots follow at 76, 80 and so on up to 104. getLimitBuff reads each
        /// slot as a 2-byte value followed by a 2-byte output.
        /// </summary>
        public const int RW_LIMIT_BACE_ADDR = RW_SYSTEM_REVERSE_ADDR + 2; //76
        public const int RW_LIMIT_VOLT_MIN_ADDR = RW_LIMIT_BACE_ADDR + (RW_LIMIT_SIZE * 0); //76
        public const int RW_LIMIT_VOLT_MAX_ADDR = RW_LIMIT_BACE_ADDR + (RW_LIMIT_SIZE * 1); //80 
        public const int RW_LIMIT_MOTOR_CURRENT_ADDR = RW_LIMIT_BACE_ADDR + (RW_LIMIT_SIZE * 2); //84
        public const int RW_LIMIT_MOTOR_TEMP_ADDR = RW_LIMIT_BACE_ADDR + (RW_LIMIT_SIZE * 3); //88
        public const int RW_LIMIT_CPU_TEMP_ADDR = RW_LIMIT_BACE_ADDR + (RW_LIMIT_SIZE * 4); //92
        public const int RW_LIMIT_SPEEDNT_ADDR = RW_LIMIT_BACE_ADDR + (RW_LIMIT_SIZE * 5); //96
        public const int RW_LIMIT_CURRENT_ADDR = RW_LIMIT_BACE_ADDR + (RW_LIMIT_SIZE * 6); //100
        public const int RW_LIMIT_TOUQUE__ADDR = RW_LIMIT_BACE_ADDR + (RW_LIMIT_SIZE * 7); //104
        /// <summary>
        /// From here on, the limit addresses are written as absolute numbers two bytes apart rather
        /// than derived from the base.
        /// </summary>
        public const int RW_LIMIT_LOCK_TIMER_ADDR = 108;
        public const int RW_LIMIT_LOCK_VALUE_ADDR = 110;
        public const int RW_LIMIT_LOCK_OUTPUT_ADDR = 112;
        public const int RW_LIMIT_POSITION_CW_MAX_ADDR = 114;
        public const int RW_LIMIT_POSITION_CCW_MAX_ADDR = 116;

        /// <summary>
        /// In the servo block, RW_SERVO_RUN_ADDR is an offset from this base (0), while the
        /// trajectory, mode, frequency, PWM mode and friction constants are absolute addresses.
        /// getServoControl subtracts the base only from the absolute ones.
        /// </summary>
        public const int RW_SERVO_BACE_ADDR = 120;
        public const int RW_SERVO_RUN_ADDR = 0;
        public const int RW_MIXING_SIZE = 6;
        /// <summary>
        /// Four mixing entries of RW_MIXING_SIZE bytes each occupy addresses 220 to 243.
        /// </summary>
        public const int RW_MIXING_BACE_ADDR = 220;
        public const int RW_MIXING_POSITION_ADDR = RW_MIXING_BACE_ADDR + (RW_MIXING_SIZE * 0); //220
        public const int RW_MIXING_SPEED_ADDR = RW_MIXING_BACE_ADDR + (RW_MIXING_SIZE * 1); //226
        public const int RW_MIXING_CURRENT_ADDR = RW_MIXING_BACE_ADDR + (RW_MIXING_SIZE * 2); //232
        public const int RW_MIXING_TOUQUE_ADDR = RW_MIXING_BACE_ADDR + (RW_MIXING_SIZE * 3); //238
        public const int RW_SERVO_TRAJECTORY_ADDR = RW_SERVO_BACE_ADDR + 1; //121
        public const int RW_SERVO_MODE_ADDR = RW_SERVO_BACE_ADDR + 2; //122
        public const int RW_SERVO_FREQUENCY_ADDR = RW_SERVO_BACE_ADDR + 3; //123 124
        public const int RW_SERVO_PWM_MOOD_ADDR = RW_SERVO_BACE_ADDR + 5; //125
        public const int RW_STATIC_FRICTION_ADDR = RW_SERVO_BACE_ADDR + 6; //126
        public const int RW_DYNAMIC_FRICTION_ADDR = RW_SERVO_BACE_ADDR + 8; //128

        /// <summary>
        /// The same mix applies here: RW_SUBCOM_PWM_MIN_ADDR is the offset 0 from this base, while
        /// the other sub-command constants are absolute addresses.
        /// </summary>
        public const int RW_SUBCOM_BACE_ADDR = 130;
        public const int RW_SUBCOM_PWM_MIN_ADDR = 0;
        public const int RW_SUBCOM_PWM_MAX_ADDR = RW_SUBCOM_BACE_ADDR + 2; //132
        public const int RW_SUBCOM_PWM_CENTOR_ADDR = RW_SUBCOM_BACE_ADDR + 4; //134
        public const int RW_SUBCOM_PWM_MODE_ADDR = RW_SUBCOM_BACE_ADDR + 6; //136
        public const int RW_SUBCOM_PWM_CHANGE1_ADDR = RW_SUBCOM_BACE_ADDR + 6; //136
        public const int RW_SUBCOM_PWM_CHANGE2_ADDR = RW_SUBCOM_BACE_ADDR + 8; //138
        public const int RW_SUBCOM_PWM_CHANGE3_ADDR = RW_SUBCOM_BACE_ADDR + 10; //140
        public const int RW_SUBCOM_DEFAULT_ST_ADDR = RW_SUBCOM_BACE_ADDR + 12; //142
        public const int RW_SUBCOM_DEFAULT_SP_ADDR = RW_SUBCOM_BACE_ADDR + 14; //144
        public const int R_MODEL_NAME_SIZE = 20;
        /// <summary>
        /// The 20-byte model name starts at 1003, and the version follows it directly at 1023.
        /// </summary>
        public const int R_MODEL_BASE_ADDR = 1003;
        public const int R_MODEL_NAME_ADDR = R_MODEL_BASE_ADDR + 0;
        public const int R_MODEL_VER_ADDR = R_MODEL_NAME_ADDR + R_MODEL_NAME_SIZE;

        //Present Value
        public const int R_PRESENTVALUE_SIZE = 25;
        /// <summary>
        /// The present-value offsets below are relative to 300. The 25-byte size ends with the
        /// one-byte Hall IC state at offset 24, which comes after the 4-byte encoder count at
        /// offsets 20 to 23.
        /// </summary>
        public const int R_PRESENTVALUE_BASE_ADDR = 300;
        public const int R_PRESENT_POSITION_ADDR = 0;
        public const int R_PRESENT_SPEED_ADDR = 2;
        public const int R_PRESENT_CURRENT_ADDR = 4;
        public const int R_PRESENT_TORQUE_ADDR = 6;
        public const int R_PRESENT_PWM_ADDR = 8;
        public const int R_PRESENT_MOTORTEMP_ADDR = 10;
        public const int R_PRESENT_CPUTEMP_ADDR = 12;
        public const int R_PRESENT_IINPUTVOLT_ADDR = 14;
        public const int R_PRESENT_IWORKINGTIME_ADDR = 16;
        public const int R_PRESENT_ENCODERVALUE_ADDR = 18;
        public const int R_PRESENT_ENCODERCOUNT_ADDR = 20;
        public const int R_PRESENT_HALLICSTATE_ADDR = 24;

        //Status 
        public const int R_STATUS_SIZE = 6;
	    /// <summary>
	    /// The status offsets below are relative to 400, and the six-byte read covers offsets 0 to
	    /// 5.
	    /// </summary>
	    public const int R_STATUS_BASE_ADDR = 400;
        public const int R_STATUS_ADDR = 0;
        public const int R_SYSTEM_ERROR_ADDR = 1;
        public const int R_MOTOR_ERROR_ADDR = 2;
        public const int R_ERROR_RAM_ADDR = 4;

        /// <summary>
        /// Both system-info sizes start at address 1000; the writable span is 4 bytes and the
        /// readable span 31. The flag and return-time constants are offsets within that span.
        /// </summary>
        public const int	RW_SYSTEM_INFO_SIZE = 4	;
	    public const int	RW_SYSTEM_INFO_BASE_ADDR	= 1000;
        public const int	R_SYSTEM_INFO_SIZE = 31	;
	    public const int	R_SYSTEM_INFO_BASE_ADDR	= 1000;

        public const int	RW_SYSTEM_INFO_FLG_ADDR = 0X00;
	    public const int	RW_SYSTEM_INFO_RET_TIME_ADDR = 0X01;

        /// <summary>
        /// These motor-control addresses are absolute and consecutive, from 500 to 503.
        /// </summary>
        public const int RW_MOTOR_CONTROL_RUN_ADDR = 500;
        public const int RW_MOTOR_CONTROL_MOTION_ADDR = 501;
        public const int RW_MOTOR_CONTROL_REOPTION_ADDR = 502;
        public const int RW_MOTOR_CONTROL_TRAJECTORY_ADDR = 503;

        //End EEPROM Memory Map

        public PmxCmdClass p_PmxCmdClass = new PmxCmdClass();

        public PmxBaseClass()
        {
            
        }
        //Common Command
        public short setMotorControl(byte id, PmxCmdClass.PmxSendMotorDatas setBuf, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {

            // The reply replaces whatever the caller passed in retBuf, and the returned short is
            // that reply's status.
            retBuf = p_PmxCmdClass.motorWriteSynchronize(id, setBuf);
            return retBuf.status;
        }
        public short getMotorControl(byte id, byte Response, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {

            // The byte is cast straight to MotorResponse, so the caller chooses the response
            // fields by the enum's numeric value.
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, (PmxCmdClass.MotorResponse)Response);
            return retBuf.status;
        }
        public short setPositon(byte id, int setd, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            // Narrowing the int to short keeps only the low 16 bits: 40000 becomes -25536 and
            // 70000 becomes 4464.
            short shortValue = (short)setd;
            sendp.Position = shortValue;
            short result = 0;
            retBuf = p_PmxCmdClass.motorWriteSynchronize(id, sendp);
            // result is still 0 at this point, so the expression reduces to retBuf.status narrowed
            // to short.
            result = (short)(retBuf.status + result * (0x100));

            return result; // Return the resulting integer value
        }
        /// <summary>
        /// Returns the reply status widened to long. setd is narrowed to short the same way as in
        /// setPositon and is stored in the Position field of the send data.
        /// </summary>
        public long setSpeed(byte id, int setd, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            short shortValue = (short)setd;
            sendp.Position = shortValue;

            retBuf = p_PmxCmdClass.motorWriteSynchronize(id, sendp);
            return retBuf.status;
        }
        public short setCurrent(byte id, short setd, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            // The short is stored as given into Position, and Response is not set here, so it
            // keeps whatever value the PmxSendMotorDatas constructor leaves.
            sendp.Position = setd;
            retBuf = p_PmxCmdClass.motorWriteSynchronize(id, sendp);
            return retBuf.status;
        }
        public short setTorque(byte id, short setd, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            sendp.Position = setd;
            // Response is set to None here, unlike in setCurrent and setPwmDuty, which do not set
            // it.
            sendp.Response = PmxCmdClass.MotorResponse.None;
            retBuf = p_PmxCmdClass.motorWriteSynchronize(id, sendp);
            return retBuf.status;
        }
        public short setPwmDuty(byte id, short setd, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            sendp.Position = setd;
            retBuf = p_PmxCmdClass.motorWriteSynchronize(id, sendp);
            return retBuf.status;
        }
        public short setTorqueOn(byte id)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            // Only the option and Response fields are set, and everything else in the send data
            // stays as constructed. The method keeps the reply's status but discards the reply
            // itself; setFree, setHold and setBrake follow the same pattern with a different
            // option.
            sendp.option = PmxCmdClass.MotorWriteOption.TorqueON;
            sendp.Response = PmxCmdClass.MotorResponse.None;

            return p_PmxCmdClass.motorWriteSynchronize(id, sendp).status;
        }
        public short setFree(byte id)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            sendp.option = PmxCmdClass.MotorWriteOption.TorqueOFF;
            sendp.Response = PmxCmdClass.MotorResponse.None;
            return p_PmxCmdClass.motorWriteSynchronize(id, sendp).status;
        }
        public short setHold(byte id)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            sendp.option = PmxCmdClass.MotorWriteOption.Hold;
            sendp.Response = PmxCmdClass.MotorResponse.None;
            return p_PmxCmdClass.motorWriteSynchronize(id, sendp).status;
        }
        public short setBrake(byte id)
        {
            PmxCmdClass.PmxSendMotorDatas sendp;
            sendp = new PmxCmdClass.PmxSendMotorDatas();
            sendp.option = PmxCmdClass.MotorWriteOption.Braek;
            sendp.Response = PmxCmdClass.MotorResponse.None;
            return p_PmxCmdClass.motorWriteSynchronize(id, sendp).status;
        }
        public short getID()
        {
            return 0;
        }
        public short getAllID()
        {
            return 0;
        }
        /// <summary>
        /// Returns 0 both when the system read fails and when the device reports serial number 0,
        /// so callers cannot tell those two cases apart by the value alone.
        /// </summary>
        public uint getSerialNumber(byte id)
        {
            uint SNo = 0;
            uint tSNo = 0;
            uint Fwver = 0;
            byte RetTime = 0;
            short status = p_PmxCmdClass.systemReadSynchronize(id, ref SNo, ref tSNo, ref Fwver, ref RetTime);
            if (status == 0)
            {
                return SNo; // Return the resulting integer value
            }
            else{
                return 0;
            }
        }

        /// <summary>
        /// Reads the serial number at the current id, then writes the new id together with that
        /// serial, passing -1 in the slots that setSystem names bps, party and rtime. The same
        /// write is repeated with 250 in the rtime slot only if the first write succeeds. A failed
        /// read returns its status without any write.
        /// </summary>
        public short setID(byte id,byte setId)
        {

            uint SNo = 0;
            uint tSNo = 0;
            uint Fwver = 0;
            byte RetTime = 0;
            short status = p_PmxCmdClass.systemReadSynchronize(id, ref SNo, ref tSNo, ref Fwver, ref RetTime);
            if (status != 0)
            {
                return status;
            }
            status = p_PmxCmdClass.systemWriteSynchronize(id, SNo, setId,-1, -1, -1);
            if (status  == 0)
            {
                status = p_PmxCmdClass.systemWriteSynchronize(id, SNo, setId,-1, -1, 250);
                return status;
            }
            else {
                return status; ;
            }
        }
        /// <summary>
        /// Performs the same two-step write as the overload above, but uses the caller's serial
        /// number instead of reading it first.
        /// </summary>
        public short setID(byte id,byte setId,uint sno)
        {

            
            short status = p_PmxCmdClass.systemWriteSynchronize(id, sno, setId, -1, -1, -1);
            if (status == 0)
            {
                status = p_PmxCmdClass.systemWriteSynchronize(id, sno, setId, -1, -1, 250);
                return status;
            }
            else
            {
                return status; ;
            }
        }
        /// <summary>
        /// Writes only the baud rate: after the serial-number read succeeds, the setId, party and
        /// rtime slots get -1 and only bps carries a value.
        /// </summary>
        public short setBaudrate(byte id, byte bps)
        {
            uint SNo = 0;
            uint tSNo = 0;
            uint Fwver = 0;
            byte RetTime = 0;
            short status = p_PmxCmdClass.systemReadSynchronize(id, ref SNo, ref tSNo, ref Fwver, ref RetTime);
            if (status == 0)
            {
                status = p_PmxCmdClass.systemWriteSynchronize(id, SNo, -1, bps, -1, -1);
                return status;
            }
            else
            {
                return status; ;
            }
        }

        /// <summary>
        /// Reads the serial number first and then passes all four caller values through unchanged.
        /// A failed read returns its status and nothing is written.
        /// </summary>
        public short setSystem(byte id, int setId, int bps, int party, int rtime)
        {
            uint SNo = 0;
            uint tSNo = 0;
            uint Fwver = 0;
            byte RetTime = 0;
            short status = p_PmxCmdClass.systemReadSynchronize(id, ref SNo, ref tSNo, ref Fwver, ref RetTime);
            if (status == 0)
            {
                status = p_PmxCmdClass.systemWriteSynchronize(id, SNo, setId, bps, party, rtime);
                return status;
            }
            else
            {
                return status; ;
            }

        }
        /// <summary>
        /// Performs no read, so the caller must supply the serial number that the write is sent
        /// with.
        /// </summary>
        public short setSystem(byte id, uint sno, int setId, int bps, int party, int rtime)
        {
            short status = p_PmxCmdClass.systemWriteSynchronize(id, sno, setId, bps, party, rtime);
            return  status;
        }
        
        public short getPosition(byte id, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            // Each getter below requests one MotorResponse kind and copies the whole reply into
            // retBuf, so fields other than the requested one hold whatever the reply carries.
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, PmxCmdClass.MotorResponse.Position);
            return retBuf.status;
        }
        public short getSpeed(byte id, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, PmxCmdClass.MotorResponse.Speed);
            return retBuf.status;
        }
        public short getCurrent(byte id, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, PmxCmdClass.MotorResponse.Current);
            return retBuf.status;
        }
        public short getTorque(byte id, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, PmxCmdClass.MotorResponse.Torque);
            return retBuf.status;
        }
        public short getPwmDuty(byte id, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, PmxCmdClass.MotorResponse.Pwm); ;
            return retBuf.status;
        }
        public short getMoveTime(byte id, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            return 0;
        }
        public short getMotorTemp(byte id, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, PmxCmdClass.MotorResponse.Temperature); ;
            return retBuf.status;
        }
        public short getVoltage(byte id, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, PmxCmdClass.MotorResponse.Voltage); ;
            return retBuf.status;
        }
        /// <summary>
        /// rdop is sent as the MotorREAD option, that is the MotorResponse flags to read.
        /// </summary>
        public short getMotorParam(byte id, PmxCmdClass.MotorReadOption rdop, ref PmxCmdClass.PmxReceiveMotorDatas retBuf)
        {
            retBuf = p_PmxCmdClass.motorReadSynchronize(id, (PmxCmdClass.MotorResponse)rdop);
            return retBuf.status;
        }

        public short getEncoder()
        {
            return 0;
        }
        public short setPositionLimit()
        {
            return 0;
        }
        public short setCurrentLimit()
        {
            return 0;
        }
        public short setMotorTempLimit()
        {
            return 0;
        }
        public short setLockLimit()
        {
            return 0;
        }
        public short getStates()
        {
            return 0;
        }
        public short getFullStates()
        {
            return 0;
        }
        public short setPositionPID(byte id, uint[] setDat)
        {
            //Byte array 
            {

                // Only setDat[0], setDat[1] and setDat[2] are used, so the array needs at least
                // three elements. Their 12 bytes, in the byte order BitConverter uses on the host,
                // land at address 0 and leave the fourth 4-byte gain of the 16-byte position block
                // unchanged.
                byte[] byteArray = BitConverter.GetBytes(setDat[0]);
                byteArray = byteArray.Concat(BitConverter.GetBytes(setDat[1])).ToArray();
                byteArray = byteArray.Concat(BitConverter.GetBytes(setDat[2])).ToArray();

                short status = p_PmxCmdClass.memWriteSynchronize(id, RW_PID_POSITION_ADDR, byteArray);
                return status; // Return the resulting integer value
            }
        }
        /// <summary>
        /// Builds the same 12-byte layout from three separate arguments and writes it at the start
        /// of the position PID block.
        /// </summary>
        public short setPositionPID(byte id, uint setP, uint setI, uint setD)
        {
            byte[] byteArray = BitConverter.GetBytes(setP);
            byteArray = byteArray.Concat(BitConverter.GetBytes(setI)).ToArray();
            byteArray = byteArray.Concat(BitConverter.GetBytes(setD)).ToArray();

            short status = p_PmxCmdClass.memWriteSynchronize(id, RW_PID_POSITION_ADDR, byteArray);
            return status; // Return the resulting integer value
        }
        public short setSpeedPID()
        {
            return 0;
        }
        public short setCurrentPID()
        {
            return 0;
        }
        public short setDeadBand()
        {
            return 0;
        }
        public short setCenterPosition()
        {
            return 0;
        }

        public short getModelName(byte id)
        {
            return 0;
        }
        public short getVersion()
        {
            return 0;
        }
        public struct PmxDeviceDatas
        {
            public byte[] aModelName;
            public uint ulModel_Ver;
            /// <summary>
            /// init must run before getDeviceInfo, because that method copies into aModelName
            /// without allocating it.
            /// </summary>
            public void init()
            {
                aModelName = new byte[R_MODEL_NAME_SIZE];
            }
        }

        public short getDeviceInfo(byte id, ref PmxBaseClass.PmxDeviceDatas retBuf)
        {
            short status = 0;
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();

            // Requests R_MODEL_NAME_SIZE + 4 = 24 bytes from 1003, the name followed by the 4-byte
            // version. The call's return value is stored, but both the check and the result use
            // datas.status, and retBuf stays as passed when that status is non-zero.
            status = p_PmxCmdClass.memReadSynchronize(id, R_MODEL_BASE_ADDR, R_MODEL_NAME_SIZE + 4, ref datas);
            if (datas.status == 0)
            {
                for (int i = 0; i < R_MODEL_NAME_SIZE; i++)
                {
                    retBuf.aModelName[i] = datas.receiveData[i];
                }
                // R_MODEL_VER_ADDR - R_MODEL_BASE_ADDR is 1023 - 1003 = 20, which is the version's
                // offset inside the received buffer.
                retBuf.ulModel_Ver = BitConverter.ToUInt32(datas.receiveData, R_MODEL_VER_ADDR - R_MODEL_BASE_ADDR);
            }
            return datas.status;
        }
        public short load(byte id)
        {
            short status = 0;
            // Passes address 0, the start of the PID block; save below does the same.
            status=p_PmxCmdClass.memLoadSynchronize(id, RW_PID_BASE_ADDR);
            return status;
        }
        public short save(byte id)
        {
            short status = 0;
            status = p_PmxCmdClass.memSaveSynchronize(id, RW_PID_BASE_ADDR);
            return status;
        }
        public short factoryReset(byte id)
        {
            uint SNo=0;
            uint tSNo = 0;
            uint Fwver=0;
            byte RetTime=0;
            // The serial number must be read first. If that read fails, this method returns -1
            // rather than the read status, whereas reboot passes the read status through.
            short status = p_PmxCmdClass.systemReadSynchronize(id, ref SNo, ref tSNo, ref Fwver,ref RetTime);
            if (status == 0)
            {
                status = p_PmxCmdClass.factoryResetSynchronize(id, SNo);
                return status;
            }
            else {
                return (-1);
            }
        }
        public short reboot(byte id)
        {
            uint SNo = 0;
            uint tSNo = 0;
            uint Fwver = 0;
            byte RetTime = 0;
            short status = p_PmxCmdClass.systemReadSynchronize(id, ref SNo, ref tSNo, ref Fwver, ref RetTime);
            if (status == 0)
            {
                status = p_PmxCmdClass.rebootSynchronize(id, SNo,1000);
                return status;
            }
            else
            {
                return status;
            }
        }                               
        public short systemReset(byte id)
        {
            return 0;
        }

        public short setStartPage(byte id)
        {
            return 0;
        }
        public short getStartPage(byte id)
        {
            return 0;
        }
        /// <summary>
        /// Mirrors the 72 bytes from address 0: PidBuff[i] is the 16-byte block at i * 16, and
        /// DeadBand[i] is the 2-byte value at 64 + i * 2. Call init before any get or set, because
        /// both methods index the arrays without allocating them.
        /// </summary>
        public struct MotorControlParameter
	    {
            public Pid[] PidBuff ;
            public short[] DeadBand;
            public void init()
            {
                DeadBand=new short[4];
                PidBuff=new Pid[4];
            }
            /// <summary>
            /// Four 4-byte gains stored in this field order within each 16-byte PID block.
            /// </summary>
            public struct Pid
		    {
                public uint Kp;
                public uint Ki;
                public uint Kd;
                public uint Ku;
            }
           
        }
        public short getMotorControl(byte id, ref MotorControlParameter retBuf)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();
            // The constant RW_SYSTEM_CENTEROFFSET_ADDR (72) serves as a length here because the
            // read starts at 0. It therefore covers the four PID blocks and the dead bands and
            // stops before the center offset.
            short status = p_PmxCmdClass.memReadSynchronize(id, RW_PID_BASE_ADDR, RW_SYSTEM_CENTEROFFSET_ADDR, ref datas);
            if (datas.status == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    // For i = 2, the gains come from offsets 32, 36, 40 and 44, and the dead band
                    // from 64 + 4 = 68.
                    retBuf.PidBuff[i].Kp = BitConverter.ToUInt32(datas.receiveData, i * RW_PID_SIZE);
                    retBuf.PidBuff[i].Ki = BitConverter.ToUInt32(datas.receiveData, ((i * RW_PID_SIZE) + 4));
                    retBuf.PidBuff[i].Kd= BitConverter.ToUInt32(datas.receiveData, ((i * RW_PID_SIZE) + 8));
                    retBuf.PidBuff[i].Ku = BitConverter.ToUInt32(datas.receiveData, ((i * RW_PID_SIZE) + 12));
                    retBuf.DeadBand[i] = BitConverter.ToInt16(datas.receiveData, RW_DEADBAND_ADDR + (i * 2));
                }
            }
            return datas.status;
        }
        /// <summary>
        /// Builds the same 72-byte image that getMotorControl decodes, with 64 bytes of gains in
        /// PidBuff order followed by 8 bytes of dead bands, and writes it in one call at address 0.
        /// PidBuff and DeadBand each need at least four entries.
        /// </summary>
        public short setMotorControl(byte id, MotorControlParameter setBuf)
        {
            short status = 0;
            byte[] byteArray = new byte[0];

            for (int i = 0; i < 4; i++)
            {

                byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.PidBuff[i].Kp)).ToArray();
                byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.PidBuff[i].Ki)).ToArray();
                byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.PidBuff[i].Kd)).ToArray();
                byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.PidBuff[i].Ku)).ToArray();
            }
            for (int i = 0; i < 4; i++)
            {
                byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.DeadBand[i])).ToArray();
            }
            status = p_PmxCmdClass.memWriteSynchronize(id,RW_PID_BASE_ADDR,byteArray);

            return status; // Return the resulting integer value
        }


        public struct MixingParameter
	    {
            public Mixing[] MiningBuff ;
            /// <summary>
            /// Allocates the four entries that getMixingBuff fills; that method does not allocate
            /// them itself.
            /// </summary>
            public void init()
            {
                MiningBuff=new Mixing[4];
            }
            public struct Mixing
		    {
                public short Adrres;
                public short Value;
                public short Gain;
            }
        }

        public short getMixingBuff(byte id, ref MixingParameter retBuf)
        {
            
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();
            // 24 is four entries of RW_MIXING_SIZE (6) bytes, starting at the position entry at
            // 220.
            short status = p_PmxCmdClass.memReadSynchronize(id, RW_MIXING_POSITION_ADDR, 24, ref datas);
            if (datas.status == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Adrres takes one byte and Value and Gain two bytes each, so the sixth byte
                    // of every entry (offset i * 6 + 5) is not decoded. For i = 3, the reads are
                    // at offsets 18, 19 and 21, and offset 23 is skipped.
                    retBuf.MiningBuff[i].Adrres = datas.receiveData[i * RW_MIXING_SIZE];
                    retBuf.MiningBuff[i].Value= BitConverter.ToInt16(datas.receiveData, (i * RW_MIXING_SIZE)+1);
                    retBuf.MiningBuff[i].Gain= BitConverter.ToInt16(datas.receiveData, (i * RW_MIXING_SIZE)+3);
                }
            }
            return datas.status;
        }
        /// <summary>
        /// Mirrors 42 bytes from 76: seven Value/OutPut pairs, three SetLimitBuff shorts, then
        /// PwmValueMax, LockTime, LockValue and LockOutPut, all two bytes each. init allocates both
        /// arrays, which getLimitBuff and setLimitBuff index without allocating.
        /// </summary>
        public struct LimitParameter
	    {
            public Limit[] LimitBuff ;         
            public short[] SetLimitBuff ;         
            public short PwmValueMax;     
            public short LockTime;        
            public short LockValue;       
            public short LockOutPut;
            public void init()
            {
                LimitBuff = new Limit[7];
                SetLimitBuff = new short[3];
            }
            public struct Limit
		    {
                public short Value;
                public short OutPut;
            }
        }

        public short getLimitBuff(byte id, ref LimitParameter retBuf)
        {

            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();
            // 28 + 6 + 2 + 2 + 2 + 2 = 42 bytes: seven 4-byte pairs, three shorts, then four more
            // shorts.
            short status = p_PmxCmdClass.memReadSynchronize(id, RW_LIMIT_BACE_ADDR, 28 + 6 + 2 + 2 + 2 + 2, ref datas);
            short pnt = 0;
            if (datas.status == 0)
            {
                for (int i = 0; i < 7; i++)
                {
                    // Pair i sits at offset i * 4, so pair 6 uses offsets 24 and 26 and ends at
                    // 27, just before pnt starts at 28.
                    retBuf.LimitBuff[i].Value=BitConverter.ToInt16(datas.receiveData,i*4);
                    retBuf.LimitBuff[i].OutPut=BitConverter.ToInt16(datas.receiveData,i*4+2);
                }
                pnt = 28;
                for (int i = 0; i < 3; i++)
                {
                    retBuf.SetLimitBuff[i] = BitConverter.ToInt16(datas.receiveData, pnt);
                    pnt += 2;
                }

                // After SetLimitBuff, pnt has advanced from 28 to 34, giving PwmValueMax at 34,
                // LockTime at 36, LockValue at 38 and LockOutPut at 40.
                retBuf.PwmValueMax = BitConverter.ToInt16(datas.receiveData, pnt); pnt += 2;
                retBuf.LockTime =    BitConverter.ToInt16(datas.receiveData, pnt); pnt+=2;
                retBuf.LockValue =   BitConverter.ToInt16(datas.receiveData, pnt); pnt += 2;
                retBuf.LockOutPut =  BitConverter.ToInt16(datas.receiveData, pnt);
            }
            return datas.status;
        }
        /// <summary>
        /// Writes the fields in the same order and widths that getLimitBuff reads, as 42 bytes in
        /// one call at 76. LimitBuff must hold at least 7 entries and SetLimitBuff at least 3.
        /// </summary>
        public short setLimitBuff(byte id, LimitParameter setBuf)
        {
            short status = 0;
            byte[] byteArray = new byte[0];

            for (int i = 0; i < 7; i++)
            {

                byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.LimitBuff[i].Value)).ToArray();
                byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.LimitBuff[i].OutPut)).ToArray();
            }
            for (int i = 0; i < 3; i++)
            {
                byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.SetLimitBuff[i])).ToArray();
            }
            byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.PwmValueMax)).ToArray();
            byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.LockTime)).ToArray();
            byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.LockValue)).ToArray();
            byteArray = byteArray.Concat(BitConverter.GetBytes(setBuf.LockOutPut)).ToArray();

            status = p_PmxCmdClass.memWriteSynchronize(id, RW_LIMIT_BACE_ADDR, byteArray);

            return status; // Return the resulting integer value
        }

        /// <summary>
        /// setSystemValue sends only the first three fields; the EEPROM notes beside them give
        /// their addresses.
        /// </summary>
        public struct SystemParameter
	    {
            public byte ucID;                		//EEPROM 1000
            public byte ucParity	;               //EEPROM 1001
            public byte ucBaudrate	;               //EEPROM 1002
            public byte[] aModelName;
            public uint ulModel_Ver	;             //EEPROM 1023
            public uint ulLotNo		;               //EEPROM 1027
            public void init()
            {
                aModelName = new byte[R_MODEL_NAME_SIZE];
            }
        }
    
        public enum ReverseClone : byte
        {
            Clone = 1,
            Reverse = 2,
        }
        /// <summary>
        /// Each member is a distinct bit, so members can be combined into one byte: Position |
        /// Speed gives 3, Position | Current | Torque gives 13, and ExtSpeed uses the top bit, 128.
        /// </summary>
        public enum MotorControl : byte
        {
            Position = 1,
            Speed = 2,
            Current = 4,
            Torque = 8,
            PwmOutPut = 16,
            Trajectory = 32,
            ExtPosition = 64,
            ExtSpeed = 128
        }


       
        public short getServoControl(byte id, ref ServoControlParameter retBuf)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();
            // Reads the 10 bytes from 120, up to the dynamic friction at 128 and 129.
            short status = p_PmxCmdClass.memReadSynchronize(id, RW_SERVO_BACE_ADDR, RW_DYNAMIC_FRICTION_ADDR + 2 - RW_SERVO_BACE_ADDR, ref datas);
            if (datas.status == 0)
            {
                // RW_SERVO_RUN_ADDR is already an offset (0), while the other constants are
                // absolute and need the base subtracted. For example, the frequency at 123 - 120 =
                // 3 is read from bytes 3 and 4. The method returns the call's status, and retBuf
                // is untouched when datas.status is non-zero.
                retBuf.ucRunMode = datas.receiveData[RW_SERVO_RUN_ADDR];
                retBuf.ucTrajectory = datas.receiveData[RW_SERVO_TRAJECTORY_ADDR - RW_SERVO_BACE_ADDR];
                retBuf.ucMotionMode = datas.receiveData[RW_SERVO_MODE_ADDR - RW_SERVO_BACE_ADDR];
                retBuf.uiPwmFrequency = BitConverter.ToUInt16(datas.receiveData, RW_SERVO_FREQUENCY_ADDR - RW_SERVO_BACE_ADDR);
                retBuf.ucPwmMode = datas.receiveData[RW_SERVO_PWM_MOOD_ADDR - RW_SERVO_BACE_ADDR];
                retBuf.uigrw_usSF = BitConverter.ToUInt16(datas.receiveData, RW_STATIC_FRICTION_ADDR - RW_SERVO_BACE_ADDR);
                retBuf.uigrw_usDF = BitConverter.ToUInt16(datas.receiveData, RW_DYNAMIC_FRICTION_ADDR - RW_SERVO_BACE_ADDR);
            }
            return status;
        }

        public struct ServoControlParameter
	    {
            public byte ucRunMode;
            public byte ucTrajectory;
            public byte ucMotionMode;
            public ushort uiPwmFrequency;
            public byte ucPwmMode;
            public ushort uigrw_usSF;
            public ushort uigrw_usDF;
        }

    
        public short getPwmControl(byte id, ref PwmControlParameter retBuf)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();
            // Reads the 16 bytes from 130, up to the default speed at 144 and 145. Mode and change 1
            // share offset 6.
            short status = p_PmxCmdClass.memReadSynchronize(id, RW_SUBCOM_BACE_ADDR, RW_SUBCOM_DEFAULT_SP_ADDR + 2 - RW_SUBCOM_BACE_ADDR, ref datas);
            if (datas.status == 0)
            {
                // RW_SUBCOM_PWM_MIN_ADDR is used directly as offset 0, and the other constants
                // have the base subtracted; for example, the default speed sits at 144 - 130 = 14.
                // The return value is the call's status rather than datas.status.
                retBuf.uiPwmMin = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_PWM_MIN_ADDR);
                retBuf.uiPwmMax = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_PWM_MAX_ADDR - RW_SUBCOM_BACE_ADDR);
                retBuf.uiPwmCentor = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_PWM_CENTOR_ADDR - RW_SUBCOM_BACE_ADDR);
                retBuf.uiPwmMode = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_PWM_MODE_ADDR - RW_SUBCOM_BACE_ADDR);
                retBuf.uiPwmChange1 = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_PWM_CHANGE1_ADDR - RW_SUBCOM_BACE_ADDR);
                retBuf.uiPwmChange2 = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_PWM_CHANGE2_ADDR - RW_SUBCOM_BACE_ADDR);
                retBuf.uiPwmChange3 = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_PWM_CHANGE3_ADDR - RW_SUBCOM_BACE_ADDR);
                retBuf.ucDefsultStret = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_DEFAULT_ST_ADDR - RW_SUBCOM_BACE_ADDR);
                retBuf.ucDefsultSpeed = BitConverter.ToUInt16(datas.receiveData, RW_SUBCOM_DEFAULT_SP_ADDR - RW_SUBCOM_BACE_ADDR);
            }
            return status;
        }
        public struct PwmControlParameter
	    {
            public ushort uiPwmMin;
            public ushort uiPwmMax;
            public ushort uiPwmCentor;
            public  ushort uiPwmMode;
            public ushort uiPwmChange1;
            public ushort uiPwmChange2;
            public ushort uiPwmChange3;
            public ushort ucDefsultStret;
            public ushort ucDefsultSpeed;   
        }
        
        
        public short getStatusInfo(byte id, ref StatusValue retBuf)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();
            short status = p_PmxCmdClass.memReadSynchronize(id, R_STATUS_BASE_ADDR, R_STATUS_SIZE, ref datas);
            if (datas.status == 0)
            {
                retBuf.ucStatus = datas.receiveData[R_STATUS_ADDR];
                retBuf.ucSystemError = datas.receiveData[R_SYSTEM_ERROR_ADDR];
                retBuf.ucMotorError = datas.receiveData[R_MOTOR_ERROR_ADDR];
                // Offset 3 of the six status bytes is not decoded, and the error address is read
                // as an unsigned two-byte value from offsets 4 and 5.
                retBuf.uiErrorAdres = BitConverter.ToUInt16(datas.receiveData, R_ERROR_RAM_ADDR);
            }
            return status;
        }
        public struct StatusValue
	    {
            public byte ucStatus;
            public byte ucSystemError;
            public byte ucMotorError;
            public ushort uiErrorAdres;
        }
    

    
        public short getPresentValue(byte id, ref PresentValue retBuf)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();
            short status = p_PmxCmdClass.memReadSynchronize(id, R_PRESENTVALUE_BASE_ADDR, R_PRESENTVALUE_SIZE, ref datas);
            if (datas.status == 0)
            {
                // Position and speed are read as 2-byte signed values and widened into int fields,
                // so the bytes FF FF give -1, not 65535.
                retBuf.lPosition = BitConverter.ToInt16(datas.receiveData, R_PRESENT_POSITION_ADDR);
                retBuf.lSpeed = BitConverter.ToInt16(datas.receiveData, R_PRESENT_SPEED_ADDR);
                retBuf.iCurrent = BitConverter.ToInt16(datas.receiveData, R_PRESENT_CURRENT_ADDR);
                retBuf.iTorque = BitConverter.ToInt16(datas.receiveData, R_PRESENT_TORQUE_ADDR);
                retBuf.iMotorTemp = BitConverter.ToInt16(datas.receiveData, R_PRESENT_MOTORTEMP_ADDR);
                retBuf.iCpuTemp = BitConverter.ToInt16(datas.receiveData, R_PRESENT_CPUTEMP_ADDR);
                retBuf.iInputVolt = BitConverter.ToInt16(datas.receiveData, R_PRESENT_IINPUTVOLT_ADDR);
                retBuf.iWorkingTime = BitConverter.ToInt16(datas.receiveData, R_PRESENT_IWORKINGTIME_ADDR);
                // The encoder value is decoded as unsigned, so FF FF gives 65535. The encoder
                // count on the next line is a full 4-byte signed read at offsets 20 to 23.
                retBuf.iEncoderValue = BitConverter.ToUInt16(datas.receiveData, R_PRESENT_ENCODERVALUE_ADDR);
                retBuf.lEncoderCount = BitConverter.ToInt32(datas.receiveData, R_PRESENT_ENCODERCOUNT_ADDR);
                // The Hall IC state is the last byte of the 25 requested, at offset 24.
                retBuf.ucHallICState = datas.receiveData[R_PRESENT_HALLICSTATE_ADDR];
                retBuf.iPwme = BitConverter.ToInt16(datas.receiveData, R_PRESENT_PWM_ADDR);
            }
            return datas.status;
        }

        public struct PresentValue
	    {
            public int lPosition;   //PRESENTVALUE_BASE_ADDR
            public int lSpeed;      //PRESENTVALUE_BASE_ADDR
            public short iCurrent;  //PRESENTVALUE_BASE_ADDR  
            public short iTorque;   //PRESENTVALUE_BASE_ADDR
            public short iPwme ;   //PRESENTVALUE_BASE_ADDR
            public short iMotorTemp;//PRESENTVALUE_BASE_ADDR
            public short iCpuTemp;  //PRESENTVALUE_BASE_ADDR
            public short iInputVolt;//PRESENTVALUE_BASE_ADDR
            public short iWorkingTime;//PRESENTVALUE_BASE_ADDR
            public ushort iEncoderValue;//PRESENTVALUE_BASE_ADDR
            public int lEncoderCount;//PRESENTVALUE_BASE_ADDR
            public byte ucHallICState; //PRESENTVALUE_BASE_ADDR
        }
    
        public short getSystemValue(byte id, ref uint sno, ref uint lno, ref uint Fwver, ref byte RetTimef)
        {
            short status = 0;
            // Passes the caller's ref arguments straight to systemReadSynchronize and returns its
            // status. The refs hold whatever that call leaves in them, including on failure.
            status = p_PmxCmdClass.systemReadSynchronize(id, ref sno, ref lno, ref Fwver, ref RetTimef);
            if (status == 0)
            {
            }
            return status;
        }

    
        public short setSystemValue(byte id, SystemParameter setBuf)
        {
            // Three bytes go to 1000 in the order ID, parity, baud rate. The model name, version
            // and lot number in setBuf are not sent.
            byte[] sendd = new byte[] { setBuf.ucID, setBuf.ucParity, setBuf.ucBaudrate };
            
            short status = p_PmxCmdClass.memWriteSynchronize(id, RW_SYSTEM_INFO_BASE_ADDR, sendd);
            return status;
        }

        public short setMemByte(byte id, short addres, byte dat)
        {
            byte[] sendd = new byte[1];
            sendd[0] = dat;

            // Writes exactly one byte at the caller's address, packed into a one-element array.
            short status = p_PmxCmdClass.memWriteSynchronize(id, addres, sendd);

            return status;
        }
        public short setMemVariableLength(byte id, short addres, byte[] dat)
        {
            // The caller's array is passed through unchanged, so its length sets how many bytes
            // are written.
            short status = p_PmxCmdClass.memWriteSynchronize(id, addres, dat);

            return status;
        }
        public short getMemByte(byte id, short addres, ref byte dat)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();

            // Checks the call's return status rather than datas.status before taking byte 0, and
            // dat keeps its previous value on failure. getMemInt32 and getMemInt162 follow the
            // same rule with 4 and 2 bytes.
            short status = p_PmxCmdClass.memReadSynchronize(id, addres, 1, ref datas);
            if (status == 0)
            {
                dat = datas.receiveData[0];
            }

            return status;
        }
        public short getMemInt32(byte id, short addres, ref int dat)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();

            short status = p_PmxCmdClass.memReadSynchronize(id, addres, 4, ref datas);
            if (status == 0)
            {
                dat = BitConverter.ToInt32(datas.receiveData, 0);
            }

            return status;
        }
        public short getMemInt162(byte id, short addres, ref short dat)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();

            short status = p_PmxCmdClass.memReadSynchronize(id, addres, 2, ref datas);
            if (status == 0)
            {
                dat = BitConverter.ToInt16(datas.receiveData, 0);
            }

            return status;
        }
        public short getMemVariableLength(byte id, short addres, ref byte[] dat)
        {
            PmxCmdClass.PmxReceiveDatas datas = new PmxCmdClass.PmxReceiveDatas();
            // The request length is dat.Length cast to byte, so dat should hold 255 bytes or
            // fewer. The caller's array both sets the size and receives the bytes, and it stays
            // unchanged when datas.status is non-zero.
            short status = p_PmxCmdClass.memReadSynchronize(id, addres, (byte)dat.Length, ref datas);
            if (datas.status == 0)
            {
                for (int i = 0; i < dat.Length; i++)
                {
                    dat[i] = datas.receiveData[i];
                }
            }
            return datas.status;
        }

        public short ReceivingWait(ref byte[] dat, byte len)
        {
            // Delegates to the static PmxHardSerialClass.ReceivingProcess with the caller's buffer
            // and length, and maps its true or false to 0 or -1.
            if (PmxHardSerialClass.ReceivingProcess(ref dat, len))
            {
                return 0;
            }
            else
            {
                return -1;
            }

        }
    }
}
