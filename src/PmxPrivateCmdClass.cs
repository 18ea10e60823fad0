/*
 * Builds and sends configuration, serial-number, install and calibration frames for servos
 * addressed by a byte ID, all through the one PmxCmdClass instance in pmxCmdClass. Each operation
 * comes as a pair. The Cmd method returns a PmxSendDatas frame without sending it. The matching
 * Synchronize method builds that frame, passes its bytes and length to a pmxCmdClass
 * send-and-receive call, and returns that call's short status. The install, calibration and
 * correction-start frames are laid out byte by byte here, then given a CRC by setCRCCCITT.
 */
using System;
using System.Text;

namespace PmxSerialLibrary
{
    public class PmxPrivateCmdClass
    {
        /// <summary>
        /// Members without an initializer count up from the one before, so ConfigWRITE to
        /// ConfigSAVE are 0xE1 to 0xE3, and Correctio through AllReset are 0xFA to 0xFF.
        /// </summary>
        public enum SendPCmdList : byte
        {
            ConfigREAD = 0xE0,
            ConfigWRITE,
            ConfigLOAD,
            ConfigSAVE,
            CorrectioStart = 0xF9,
            Correctio,
            SerialNoSearch,
            SerialWRITE,
            InstallStart,
            INSTALL,
            AllReset
        }

        const ushort HEADER = 0xFDFD;
        const byte SPECIAL_HEADER = 0xFC;


        /// <summary>
        /// Every command here is built and sent through this single instance; it is public, so
        /// callers can also reach it directly.
        /// </summary>
        public PmxCmdClass pmxCmdClass = new PmxCmdClass();
        //---------------------------------
        public PmxCmdClass.PmxSendDatas configReadCmd(byte id, short adres, byte len)
        {
            return pmxCmdClass.memoryReadCmd(id, HEADER, (byte)SendPCmdList.ConfigREAD, adres, len);
        }

        public short configReadSynchronize(byte id, short adres, byte len, ref PmxCmdClass.PmxReceiveDatas rBuf)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = configReadCmd(id, adres, len);
           // The read variant passes the frame's receiveLength and fills rBuf. The write, load,
           // save and reset variants below pass only the frame and its sendLength cast to byte.
           return  pmxCmdClass.memoryReadSynchronize(sdat.sendData, sdat.receiveLength, ref rBuf);
        }

        //---------------------------------
        public PmxCmdClass.PmxSendDatas configWriteCmd(byte id, short adres, byte[] DataBuf)
        {
            return pmxCmdClass.memoryWriteCmd(id, HEADER, (byte)SendPCmdList.ConfigWRITE, adres, DataBuf);
        }

        public short configWriteSynchronize(byte id, short adres, byte[] DataBuf)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = configWriteCmd(id, adres, DataBuf);
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength);
        }

        //---------------------------------
        public PmxCmdClass.PmxSendDatas serialWriteCmd(byte id,uint sno, byte option)
        {
            return pmxCmdClass.SerialNoPutsFomatCmd(id, HEADER, (byte)SendPCmdList.SerialWRITE, sno, option);
        }

        public short serialWriteSynchronize(byte id, uint sno, byte option)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = serialWriteCmd(id, sno, option);
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength);
        }
        //---------------------------------
        public PmxCmdClass.PmxSendDatas configLoadCmd(byte id)
        {
            return pmxCmdClass.baseSendCmd(id, HEADER, (byte)SendPCmdList.ConfigLOAD);
        }

        public short configLoadSynchronize(byte id)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = configLoadCmd(id);
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength);
        }

        //---------------------------------
        public PmxCmdClass.PmxSendDatas configSaveCmd(byte id)
        {
            return pmxCmdClass.baseSendCmd(id, HEADER, (byte)SendPCmdList.ConfigSAVE);
        }

        public short configSaveSynchronize(byte id)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = configSaveCmd(id);
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength);
        }

        //---------------------------------
        public short allReset(byte id)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = pmxCmdClass.baseSendCmd(id, HEADER, (byte)SendPCmdList.AllReset);
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength);
        }
        //---------------------------------
        public PmxCmdClass.PmxSendDatas serialNoSearchCmd()
        {
            // Uses literal values rather than HEADER and SendPCmdList: ID 255, header 0xFBFB and
            // command byte 0xE0. That byte equals ConfigREAD, but it travels under the different
            // header.
            return pmxCmdClass.baseSendCmd(255, 0xFBFB, 0xE0);
        }

        public short serialNoSearchSynchronize(ref byte id,ref uint sno)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = serialNoSearchCmd();
            // The reply carries the answering servo's ID in [2] and its serial number as 4 data bytes.
            short status = pmxCmdClass.frameSynchronize(sdat.sendData, sdat.sendLength, out byte[] rdat, 8 + 4);
            // id and sno are written only when the status is zero. On any other status the
            // caller's values are left unchanged and rdat is not read. The serial is read from
            // bytes 6 to 9 in the machine's byte order.
            if (status == 0)
            {
                id = rdat[(int)PmxHardSerialClass.BuffPtr.PtrID];
                sno = BitConverter.ToUInt32(rdat, 6);
            }
            return status;
        }
        //---------------------------------
        public PmxCmdClass.PmxSendDatas installStartCmd(byte id,uint sno)
        {
            return pmxCmdClass.SerialNoPutsFomatCmd(id,HEADER,(byte)SendPCmdList.InstallStart,sno,0);
         }

        public short installStartSynchronize(byte id, uint sno)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = installStartCmd(id, sno);
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength);
        }
        //---------------------------------
        public PmxCmdClass.PmxSendDatas installCmd(byte id,uint seral,uint adres,in byte[] DataBuf)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();
            // The frame is 144 bytes: 6 header bytes, 4 serial bytes, 4 address bytes and 128 data
            // bytes. Bytes 142 and 143 are not written here before setCRCCCITT runs over the
            // buffer.
            sdat.init(128 + 16);

            sdat.sendData[0] = 0xFD;
            sdat.sendData[1] = 0xFD;
            sdat.sendData[2] = id;

            // The length byte holds the full frame size, 144, which fits in a byte and matches the
            // size given to init.
            sdat.sendData[3] = (byte)(128 + 16);

            sdat.sendData[4] = (byte)SendPCmdList.INSTALL;
            sdat.sendData[5] = 0x00;

            // BitConverter follows the machine's byte order, so on a little-endian host the low
            // byte of seral lands in byte 6 and the low byte of adres in byte 10.
            byte[] sDat = System.BitConverter.GetBytes(seral);
            byte[] aDat = System.BitConverter.GetBytes(adres);
            for (int i = 0; i < 4; i++)
            {
                sdat.sendData[6 + i] = sDat[i];
                sdat.sendData[6 + i + 4] = aDat[i];
            }

            // Exactly 128 bytes are copied into bytes 14 to 141. A DataBuf shorter than 128 throws
            // IndexOutOfRangeException, and anything past index 127 is ignored.
            for (int i = 0; i < 128; i++)
            {
                sdat.sendData[6 + i + 8] = DataBuf[i];
            }

            pmxCmdClass.setCRCCCITT(ref sdat.sendData);

            return sdat;
        }

        public short installSynchronize(byte id, uint seral, uint adres, in byte[] DataBuf)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = installCmd(id, seral,adres,in DataBuf);
            // Passes 9 as a third argument to baseRecvSynchronize, which the other Synchronize
            // methods here leave out.
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength,9);
        }
        //---------------------------------
        public PmxCmdClass.PmxSendDatas CalibrationCmd(byte id,  byte opsion)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            // An 8-byte frame: bytes 0 to 5 are the header, ID, length, command and opsion, and
            // bytes 6 and 7 are left for setCRCCCITT. It differs from CorrectioStartCmd only in
            // its command byte, 0xFA.
            sdat.init(1 + 3 + 4);

            sdat.sendData[0] = 0xFD;
            sdat.sendData[1] = 0xFD;
            sdat.sendData[2] = id;

            sdat.sendData[3] = (byte)(1 + 3 + 4);

            sdat.sendData[4] = (byte)SendPCmdList.Correctio;
            sdat.sendData[5] = opsion;

            pmxCmdClass.setCRCCCITT(ref sdat.sendData);
            return sdat;
        }

        public short CalibrationSynchronize(byte id, byte opsion)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = CalibrationCmd(id,opsion);
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength);
        }
        //---------------------------------
        public PmxCmdClass.PmxSendDatas CorrectioStartCmd(byte id, byte mode)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            // Same 8-byte layout as CalibrationCmd, but with CorrectioStart (0xF9) in byte 4 and
            // mode in byte 5.
            sdat.init(1 + 3 + 4);

            sdat.sendData[0] = 0xFD;
            sdat.sendData[1] = 0xFD;
            sdat.sendData[2] = id;

            sdat.sendData[3] = (byte)(1 + 3 + 4);

            sdat.sendData[4] = (byte)SendPCmdList.CorrectioStart;
            sdat.sendData[5] = mode;

            pmxCmdClass.setCRCCCITT(ref sdat.sendData);
            return sdat;
        }

        public short CorrectioStartSynchronize(byte id, byte mode)
        {
            PmxCmdClass.PmxSendDatas sdat = new PmxCmdClass.PmxSendDatas();

            sdat = CorrectioStartCmd(id,mode);
            return pmxCmdClass.baseRecvSynchronize(sdat.sendData, (byte)sdat.sendLength);
        }
    }
}
