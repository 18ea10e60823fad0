// Stand-in for the servo hardware, not a servo: one servo's state (memory map, saved copy, system
// values, firmware image) and the answer it gives to each frame of the library's wire format.
// Every reply is computed from that state.
using System;
using System.Linq;
using System.Text;
using PmxSerialLibrary;
using static PmxSerialLibrary.PmxBaseClass;
using static PmxSerialLibrary.PmxCmdClass;
using static PmxSerialLibrary.PmxPrivateCmdClass;

namespace PmxServoStub
{
    public class PmxServo
    {
        // Status bits of a refused frame.
        public const byte CommandError = 0x02;
        public const byte AddressError = 0x04;
        public const byte SerialError = 0x08;

        const int MEMORY_SIZE = 4096;
        // The user area lies below the configuration at 2000: LOAD and SAVE copy it, ConfigLOAD
        // and ConfigSAVE the rest.
        const int USER_AREA_SIZE = PmxPrivateBaseClass.P_CONFIG_INFO_BASE_ADDR;

        // Present values that a motor reply carries, in MotorResponse bit order.
        static readonly int[] motorValueAddr = {
            R_PRESENT_POSITION_ADDR, R_PRESENT_SPEED_ADDR, R_PRESENT_CURRENT_ADDR, R_PRESENT_TORQUE_ADDR,
            R_PRESENT_PWM_ADDR, R_PRESENT_MOTORTEMP_ADDR, R_PRESENT_IINPUTVOLT_ADDR };
        // Where a system write's ID, baud rate and parity land in the system information area.
        static readonly int[] systemValueAddr = { 0, 2, 1 };

        readonly PmxCmdClass cmd = new PmxCmdClass();
        readonly byte[] start = new byte[MEMORY_SIZE];
        byte[] mem;
        byte[] saved;
        readonly byte[] firmware = new byte[0x10000];
        bool installing;
        uint serial;
        readonly uint lot = 20221201;
        readonly uint firmwareVersion = 0x00010203;
        byte returnTime;
        // ID, baud rate, parity and return time of the last system write, -1 where none; taken at
        // the next reboot.
        readonly int[] pending = { -1, -1, -1, -1 };

        // Milliseconds until the restart that the last frame asked for, -1 when none.
        public int RebootDelay = -1;
        // A frame the servo sends by itself some time after its reply, null when none.
        public byte[] Notice;

        public byte Id => mem[R_SYSTEM_INFO_BASE_ADDR];

        public PmxServo(byte id, uint serial)
        {
            this.serial = serial;
            start[RW_MOTOR_CONTROL_MOTION_ADDR] = (byte)MotorControl.Position;
            BitConverter.GetBytes((short)25).CopyTo(start, R_PRESENTVALUE_BASE_ADDR + R_PRESENT_MOTORTEMP_ADDR);
            BitConverter.GetBytes((short)31).CopyTo(start, R_PRESENTVALUE_BASE_ADDR + R_PRESENT_CPUTEMP_ADDR);
            BitConverter.GetBytes((short)12000).CopyTo(start, R_PRESENTVALUE_BASE_ADDR + R_PRESENT_IINPUTVOLT_ADDR);
            start[R_SYSTEM_INFO_BASE_ADDR] = id;
            Encoding.ASCII.GetBytes("SERVO-STAND-IN").CopyTo(start, R_MODEL_NAME_ADDR);
            BitConverter.GetBytes(firmwareVersion).CopyTo(start, R_MODEL_VER_ADDR);
            BitConverter.GetBytes(lot).CopyTo(start, R_MODEL_VER_ADDR + 4);
            Encoding.ASCII.GetBytes("SERVO-STAND-IN").CopyTo(start, PmxPrivateBaseClass.P_DEVICE_INFO_BASE_ADDR);
            BitConverter.GetBytes(firmwareVersion).CopyTo(start, PmxPrivateBaseClass.P_DEVICE_INFO_BASE_ADDR + PmxPrivateBaseClass.P_DEVICE_MODEL_VER_ADDR);
            BitConverter.GetBytes(lot).CopyTo(start, PmxPrivateBaseClass.P_DEVICE_INFO_BASE_ADDR + PmxPrivateBaseClass.P_DEVICE_LOT_NUMBER_ADDR);
            mem = (byte[])start.Clone();
            saved = (byte[])start.Clone();
        }

        /// <summary>
        /// The reply to one frame, or null when the frame's CRC fails or it is for another ID.
        /// </summary>
        public byte[] Answer(byte[] frame)
        {
            byte[] check = (byte[])frame.Clone();
            cmd.setCRCCCITT(ref check);
            // The serial-number search goes to ID 255 behind its own header.
            bool search = frame[0] == 0xFB;
            if (!check.SequenceEqual(frame) || frame[2] != (search ? 255 : Id))
            {
                return null;
            }

            byte id = Id;
            byte status = 0;
            byte[] data = Array.Empty<byte>();
            int adres = frame.Length >= 10 ? BitConverter.ToInt16(frame, 6) : 0;
            int length = frame.Length - 10;

            if (search)
            {
                data = BitConverter.GetBytes(serial);
            }
            else switch (frame[4])
            {
                case (byte)SendCmdList.MemREAD:
                case (byte)SendPCmdList.ConfigREAD:
                    data = new byte[frame[8]];
                    status = inMap(adres, data.Length);
                    if (status == 0) Array.Copy(mem, adres, data, 0, data.Length);
                    break;
                case (byte)SendCmdList.MemWRITE:
                case (byte)SendPCmdList.ConfigWRITE:
                    status = inMap(adres, length);
                    if (status == 0) Array.Copy(frame, 8, mem, adres, length);
                    break;
                case (byte)SendCmdList.LOAD:
                    Array.Copy(saved, mem, USER_AREA_SIZE);
                    break;
                case (byte)SendCmdList.SAVE:
                    Array.Copy(mem, saved, USER_AREA_SIZE);
                    break;
                case (byte)SendPCmdList.ConfigLOAD:
                    Array.Copy(saved, USER_AREA_SIZE, mem, USER_AREA_SIZE, MEMORY_SIZE - USER_AREA_SIZE);
                    break;
                case (byte)SendPCmdList.ConfigSAVE:
                    Array.Copy(mem, USER_AREA_SIZE, saved, USER_AREA_SIZE, MEMORY_SIZE - USER_AREA_SIZE);
                    break;
                case (byte)SendCmdList.MotorREAD:
                    data = motorValues(frame[5]);
                    break;
                case (byte)SendCmdList.MotorWRITE:
                    motorWrite(frame[5], BitConverter.ToInt16(frame, 7));
                    data = motorValues(frame[6]);
                    break;
                case (byte)SendCmdList.SystemREAD:
                    data = BitConverter.GetBytes(serial).Concat(BitConverter.GetBytes(lot))
                        .Concat(BitConverter.GetBytes(firmwareVersion)).Concat(new byte[] { returnTime }).ToArray();
                    break;
                case (byte)SendCmdList.SystemWRITE:
                    status = checkSerial(frame);
                    for (int i = 0; i < 4 && status == 0; i++)
                    {
                        if ((frame[5] & (1 << i)) != 0) pending[i] = frame[10 + i];
                    }
                    break;
                case (byte)SendCmdList.ReBoot:
                    status = checkSerial(frame);
                    if (status == 0) RebootDelay = BitConverter.ToUInt16(frame, 10);
                    break;
                case (byte)SendCmdList.FactoryReset:
                    // The user parameters below the system information return to their start values.
                    status = checkSerial(frame);
                    if (status == 0)
                    {
                        Array.Copy(start, mem, R_SYSTEM_INFO_BASE_ADDR);
                        Array.Copy(start, saved, R_SYSTEM_INFO_BASE_ADDR);
                    }
                    break;
                case (byte)SendPCmdList.SerialWRITE:
                    serial = BitConverter.ToUInt32(frame, 6);
                    break;
                case (byte)SendPCmdList.InstallStart:
                    status = checkSerial(frame);
                    if (status == 0)
                    {
                        installing = true;
                        Array.Clear(firmware);
                    }
                    break;
                case (byte)SendPCmdList.INSTALL:
                    status = checkSerial(frame);
                    uint fwAdres = BitConverter.ToUInt32(frame, 10);
                    if (status == 0 && !installing) status = CommandError;
                    if (status == 0 && (long)fwAdres + 128 > firmware.Length) status = AddressError;
                    data = new byte[1];
                    if (status == 0)
                    {
                        Array.Copy(frame, 14, firmware, fwAdres, 128);
                        // The reply's data byte is the sum of the block as stored.
                        data[0] = (byte)firmware.Skip((int)fwAdres).Take(128).Sum(b => b);
                    }
                    break;
                case (byte)SendPCmdList.Correctio:
                    break;
                case (byte)SendPCmdList.CorrectioStart:
                    // When the correction ends, its notice carries the mode it ran.
                    Notice = cmd.baseSendCmd(id, 0xFCFC, (byte)SendPCmdList.Correctio, 0, BitConverter.GetBytes((short)frame[5])).sendData;
                    break;
                case (byte)SendPCmdList.AllReset:
                    mem = (byte[])start.Clone();
                    saved = (byte[])start.Clone();
                    break;
                default:
                    status = CommandError;
                    break;
            }
            return cmd.baseSendCmd(id, (ushort)(frame[0] | (frame[1] << 8)), frame[4], status, data).sendData;
        }

        /// <summary>
        /// Restarts from the saved copy and takes the pending system values.
        /// </summary>
        public void Reboot()
        {
            mem = (byte[])saved.Clone();
            for (int i = 0; i < 3; i++)
            {
                if (pending[i] >= 0)
                {
                    mem[R_SYSTEM_INFO_BASE_ADDR + systemValueAddr[i]] = (byte)pending[i];
                    saved[R_SYSTEM_INFO_BASE_ADDR + systemValueAddr[i]] = (byte)pending[i];
                }
            }
            if (pending[3] >= 0) returnTime = (byte)pending[3];
            Array.Fill(pending, -1);
            RebootDelay = -1;
        }

        byte inMap(int adres, int length)
        {
            return (adres < 0 || adres + length > MEMORY_SIZE) ? AddressError : (byte)0;
        }

        byte checkSerial(byte[] frame)
        {
            return BitConverter.ToUInt32(frame, 6) == serial ? (byte)0 : SerialError;
        }

        byte[] motorValues(byte Response)
        {
            byte[] data = Array.Empty<byte>();
            for (int i = 0; i < motorValueAddr.Length; i++)
            {
                if ((Response & (1 << i)) != 0)
                {
                    data = data.Concat(mem.Skip(R_PRESENTVALUE_BASE_ADDR + motorValueAddr[i]).Take(2)).ToArray();
                }
            }
            return data;
        }

        /// <summary>
        /// A nonzero option sets the torque switch. While torque is on, the target becomes the
        /// present value that the control mode's lowest bit selects (position to PWM).
        /// </summary>
        void motorWrite(byte option, short target)
        {
            if (option != 0) mem[RW_MOTOR_CONTROL_RUN_ADDR] = option;
            if (mem[RW_MOTOR_CONTROL_RUN_ADDR] != (byte)MotorWriteOption.TorqueON) return;
            for (int i = 0; i < 5; i++)
            {
                if ((mem[RW_MOTOR_CONTROL_MOTION_ADDR] & (1 << i)) != 0)
                {
                    BitConverter.GetBytes(target).CopyTo(mem, R_PRESENTVALUE_BASE_ADDR + motorValueAddr[i]);
                    return;
                }
            }
        }
    }
}
