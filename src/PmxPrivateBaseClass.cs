/*
 * Reads and writes fixed blocks of a device's memory: a configuration block at address 2000,
 * device information at 2100 and correction values at 3000. The command object p_PmxPrivateCmd
 * does the transfers through configWriteSynchronize and configReadSynchronize, each call taking an
 * id and an absolute address. Each structured setter joins two-byte or four-byte BitConverter
 * images of its fields in a fixed order, and the matching getter decodes that order from fixed
 * offsets in the received bytes. Structs that hold arrays need init() before use. Results come
 * back as short codes, and the code treats 0 as success.
 */
using System;
using System.Linq;
using System.Text;
using static PmxSerialLibrary.PmxCmdClass;

namespace PmxSerialLibrary
{
    public class PmxPrivateBaseClass
    {
        //=====================
        //private定義
        //=====================
        //Config情報アドレス
        public const int P_CONFIG_INFO_SIZE = 28;
        /// <summary>
        /// Absolute address of the configuration block. The P_CONFIG offsets below are byte offsets
        /// from it, two bytes apart, so P_CONFIG_MOTORSTALLCUR_ADDR = 4 addresses 2004.
        /// </summary>
        public const int P_CONFIG_INFO_BASE_ADDR = 2000;
        public const int P_CONFIG_MOTORRATEDVOL_ADDR = (0);//2000
        public const int P_CONFIG_MOTORSTALLTORQUE_ADDR = (P_CONFIG_MOTORRATEDVOL_ADDR + 2);
        public const int P_CONFIG_MOTORSTALLCUR_ADDR = (P_CONFIG_MOTORSTALLTORQUE_ADDR + 2);
        public const int P_CONFIG_MOTORNOLOADCUR_ADDR = (P_CONFIG_MOTORSTALLCUR_ADDR + 2);
        public const int P_CONFIG_MOTORNOLOADSPD_ADDR = (P_CONFIG_MOTORNOLOADCUR_ADDR + 2);
        public const int P_CONFIG_MOTORRES_ADDR = (P_CONFIG_MOTORNOLOADSPD_ADDR + 2);
        public const int P_CONFIG_MOTORDRVUFETRES_ADDR = (P_CONFIG_MOTORRES_ADDR + 2);
        public const int P_CONFIG_MOTORDRVDFETRES_ADDR = (P_CONFIG_MOTORDRVUFETRES_ADDR + 2);
        public const int P_CONFIG_MOTORDRVUFETDTIME_ADDR = (P_CONFIG_MOTORDRVDFETRES_ADDR + 2);
        public const int P_CONFIG_MOTORDRVDFETDTIME_ADDR = (P_CONFIG_MOTORDRVUFETDTIME_ADDR + 2);
        public const int P_CONFIG_MECHANICALGEARRATIO_ADDR = (P_CONFIG_MOTORDRVDFETDTIME_ADDR + 2);
        public const int P_CONFIG_MECHANICALGEAREFFIENCY_ADDR = (P_CONFIG_MECHANICALGEARRATIO_ADDR + 2);
        public const int P_CONFIG_BRAKECONTROLPOS_ADDR = (P_CONFIG_MECHANICALGEAREFFIENCY_ADDR + 2);
        public const int P_CONFIG_BRAKECONTROLPOWR_ADDR = (P_CONFIG_BRAKECONTROLPOS_ADDR + 2);//2026
        /// <summary>
        /// P_CONFIG_INFO_SIZE (28) covers offsets 0 through 27, the fourteen words up to
        /// P_CONFIG_BRAKECONTROLPOWR_ADDR. The offsets from here on, 28 to 38, lie outside the
        /// block that setConfigValue and getConfigValue transfer.
        /// </summary>
        public const int P_CONFIG_SENCEADRESOLUTION_ADDR = (P_CONFIG_BRAKECONTROLPOWR_ADDR + 2);
        public const int P_CONFIG_SENCEADREFVOL_ADDR = (P_CONFIG_SENCEADRESOLUTION_ADDR + 2);
        public const int P_CONFIG_SENCESHUNTRES_ADDR = (P_CONFIG_SENCEADREFVOL_ADDR + 2);
        public const int P_CONFIG_SENCESHUNTGAIN_ADDR = (P_CONFIG_SENCESHUNTRES_ADDR + 2);
        public const int P_CONFIG_SENCESHUNTADOFFSET_ADDR = (P_CONFIG_SENCESHUNTGAIN_ADDR + 2);
        public const int P_CONFIG_SENCEVOLGAIN_ADDR = (P_CONFIG_SENCESHUNTADOFFSET_ADDR + 2);//2038

        public const int P_CORRECTION_VALUE_SIZE = 80;
        /// <summary>
        /// Byte count moved by setEncOffset and getEncOffset: 72 bytes, or 36 ushort values,
        /// starting at 3000 + 8 = 3008.
        /// </summary>
        public const int P_CORRECTION_ENC_OFFSET_SIZE = 72;
        public const int P_CORRECTION_VALUE_BASE_ADDR = 3000;               //3000
        public const int P_CORRECTION_ANGLESPRIT_ADDR = 0;
        public const int P_CORRECTION_ANGLERESOLUTION_ADDR = (P_CORRECTION_ANGLESPRIT_ADDR + 2); //3002
        public const int P_CORRECTION_ANGLEROUND_ADDR = (P_CORRECTION_ANGLERESOLUTION_ADDR + 2);     //3004
        public const int P_CORRECTION_CCWCORRECVALUE_ADDR = (P_CORRECTION_ANGLEROUND_ADDR + 2);       //3006
        /// <summary>
        /// The encoder offset offset works out to 0+2+2+2+2 = 8. The calls below add it to the 3000
        /// base.
        /// </summary>
        public const int P_CORRECTION_ENC_OFFSET_ADDR = (P_CORRECTION_CCWCORRECVALUE_ADDR + 2);
        /////////////////////////////////////デバイス情報/////////////////////////////////////////////////
        public const int P_DEVICE_NAME_SIZE = 20;
        public const int P_DEVICE_INFO_SIZE = 36;
        /// <summary>
        /// The device-information block holds a 20-byte name and then four 4-byte values at offsets
        /// 20, 24, 28 and 32, ending at 36, which equals P_DEVICE_INFO_SIZE.
        /// </summary>
        public const int P_DEVICE_INFO_BASE_ADDR = 2100;
        public const int P_DEVICE_NAME_ADDR = 0;
        public const int P_DEVICE_MODEL_VER_ADDR = (P_DEVICE_NAME_ADDR + 20);
        public const int P_DEVICE_WRITE_DATE_ADDR = (P_DEVICE_MODEL_VER_ADDR + 4);
        public const int P_DEVICE_LOT_NUMBER_ADDR = (P_DEVICE_WRITE_DATE_ADDR + 4);
        public const int P_DEVICE_UP_DATE_ADDR = (P_DEVICE_LOT_NUMBER_ADDR + 4);
        /// <summary>
        /// Each instance owns its own command object, and every device read and write in this class
        /// goes through it.
        /// </summary>
        public PmxPrivateCmdClass p_PmxPrivateCmd = new PmxPrivateCmdClass();


        /// <summary>
        /// Sends DataBuff[0..35] in host byte order to address 3008. BlockCopy counts bytes, not
        /// elements, and throws if DataBuff has fewer than 36 entries.
        /// </summary>
        public short setEncOffset(byte id,ushort[] DataBuff)
        {
            short ret;
            byte[] pushbuf;             // 送信用バッファ
            pushbuf = new byte[P_CORRECTION_ENC_OFFSET_SIZE];
            System.Buffer.BlockCopy(DataBuff, 0, pushbuf, 0, P_CORRECTION_ENC_OFFSET_SIZE);

            ret = p_PmxPrivateCmd.configWriteSynchronize(id, P_CORRECTION_VALUE_BASE_ADDR + P_CORRECTION_ENC_OFFSET_ADDR, pushbuf);
            return ret;
        }

        public short getEncOffset(byte id, ref ushort[] DataBuff)
        {
            short ret;
            PmxReceiveDatas recvData;
            recvData = new PmxReceiveDatas();

            ret = p_PmxPrivateCmd.configReadSynchronize(id, P_CORRECTION_VALUE_BASE_ADDR + P_CORRECTION_ENC_OFFSET_ADDR, P_CORRECTION_ENC_OFFSET_SIZE, ref recvData);
            // The copy runs whether or not ret is 0, so on failure DataBuff gets whatever recvData
            // holds; check the return value before using DataBuff.
            System.Buffer.BlockCopy(recvData.receiveData, 0, DataBuff, 0, P_CORRECTION_ENC_OFFSET_SIZE);
            return ret;
        }

        /// <summary>
        /// Matches the correction block: 58 bytes of scalars and torque offsets at 3000, then 360
        /// encoder offsets at 3058. Run init() before set or get, since both index the two arrays.
        /// </summary>
        public struct CorrectionValue
        {
            public UInt16[] uiTorqueOffset;		            // トルクオフセット
            public UInt16[] uiEncOffset;		            // エンコーダオフセット
            public UInt16 uiAngleSprit;
            public UInt16 uiCurrentOffSetValue;
            public UInt16 uiTorqueCoefficient;
            public UInt16 uiOffSetValue;
            public UInt16 uiTorqueLowSpeed;
            public UInt16 uiMinimumPercentage;
            public UInt16 uiCalculationPercentage;
            public UInt16 uiAdditionPercentage;
            public UInt16 uiYobi;
            public void init()
            {
                // These sizes match the six 60-value chunks and the twenty torque words that
                // setCorrectionValue and getCorrectionValue walk.
                uiEncOffset = new UInt16[360];
                uiTorqueOffset = new UInt16[20];
            }
        };
        public short setCorrectionValue(byte id, CorrectionValue setBuf)
        {
            short ret;
            int i = 0;
            byte[] pushbuf;             // 送信用バッファ

            byte[] w_uiAngleSprit = new byte[2];         // アングルスプリット
            byte[] w_uiCurrentOffSetValue = new byte[2]; // 電流オフセット
            byte[] w_uiTorqueCoefficient = new byte[2];  // トルク係数ゲイン
            byte[] w_uiOffSetValue = new byte[2];	     // トルク計測オフセット
            byte[] w_uiTorqueOffset = Array.Empty<byte>();      // トルクオフセット
            byte[] w_uiTorqueLowSpeed = new byte[2];     // トルク低速
            byte[] w_uiMinimumPercentage = new byte[2];  // 最小％
            byte[] w_uiCalculationPercentage = new byte[2];      // 計算％
            byte[] w_uiAdditionPercentage = new byte[2];         // 加算％
            byte[] w_uiYobi = new byte[0];               // 予備

            pushbuf = Array.Empty<byte>();
            w_uiAngleSprit = BitConverter.GetBytes(setBuf.uiAngleSprit);        // アングルスプリット
            w_uiCurrentOffSetValue= BitConverter.GetBytes(setBuf.uiCurrentOffSetValue); // 電流オフセット
            w_uiTorqueCoefficient = BitConverter.GetBytes(setBuf.uiTorqueCoefficient);  // トルク係数ゲイン
            w_uiOffSetValue = BitConverter.GetBytes(setBuf.uiOffSetValue);	     // トルク計測オフセット
            // uiTorqueOffset must hold at least 20 entries. BitConverter uses host byte order, so
            // 0x1234 is sent as 34 12 on a little-endian machine.
            for (i = 0; i < 20; i++)
            {
                w_uiTorqueOffset = w_uiTorqueOffset.Concat(BitConverter.GetBytes(setBuf.uiTorqueOffset[i])).ToArray();      // トルクオフセット
            }
            w_uiTorqueLowSpeed = BitConverter.GetBytes(setBuf.uiTorqueLowSpeed);     // トルク低速
            w_uiMinimumPercentage = BitConverter.GetBytes(setBuf.uiMinimumPercentage);  // 最小％
            w_uiCalculationPercentage = BitConverter.GetBytes(setBuf.uiCalculationPercentage);      // 計算％
            w_uiAdditionPercentage = BitConverter.GetBytes(setBuf.uiAdditionPercentage);            // 加算％
            w_uiYobi = BitConverter.GetBytes(setBuf.uiYobi);               // 予備

            // The concatenation order fixes the device layout: four words at offsets 0–7, twenty
            // torque offsets at 8–47, then words at 48, 50, 52, 54 and 56, for 58 bytes in all.
            // These are the offsets getCorrectionValue decodes.
            pushbuf = pushbuf.Concat(w_uiAngleSprit).ToArray();
            pushbuf = pushbuf.Concat(w_uiCurrentOffSetValue).ToArray();
            pushbuf = pushbuf.Concat(w_uiTorqueCoefficient).ToArray();
            pushbuf = pushbuf.Concat(w_uiOffSetValue).ToArray();
            pushbuf = pushbuf.Concat(w_uiTorqueOffset).ToArray();
            pushbuf = pushbuf.Concat(w_uiTorqueLowSpeed).ToArray();
            pushbuf = pushbuf.Concat(w_uiMinimumPercentage).ToArray();
            pushbuf = pushbuf.Concat(w_uiCalculationPercentage).ToArray();
            pushbuf = pushbuf.Concat(w_uiAdditionPercentage).ToArray();
            pushbuf = pushbuf.Concat(w_uiYobi).ToArray();


            ret = p_PmxPrivateCmd.configWriteSynchronize(id, P_CORRECTION_VALUE_BASE_ADDR, pushbuf);
            // Encoder offsets are sent only when the 58-byte head write returned 0; otherwise that
            // failure code is returned.
            if (ret == 0)
            {
                // The 360 values go out in six writes of 60 values (120 bytes) each, at 3058,
                // 3178, 3298, 3418, 3538 and 3658; the last write ends before 3778, which still
                // fits the Int16 cast.
                for (i = 0; i < 6; i++)
                {
                     pushbuf = Array.Empty<byte>();
                    for (int j = 0; j < 60; j++)
                    {
                        pushbuf = pushbuf.Concat(BitConverter.GetBytes(setBuf.uiEncOffset[(i*60)+j])).ToArray();
                    }

                    ret = p_PmxPrivateCmd.configWriteSynchronize(id, (Int16)(P_CORRECTION_VALUE_BASE_ADDR + 58 + ( i * 120)), pushbuf);
                    // A 100 ms pause follows every chunk write, including a failed one, before the
                    // result is checked.
                    System.Threading.Thread.Sleep(100);
                    // The first nonzero result stops the loop, so later chunks are not written and
                    // that chunk's code is returned.
                    if (ret != 0)
                    {
                        break;
                    }
                }
            }
            return ret;
        }

        public short getCorrectionValue(byte id, ref CorrectionValue retBuf)
        {
            short ret;
            int i = 0;
            PmxReceiveDatas recvData;
            recvData = new PmxReceiveDatas();

            // Reads the 58-byte head and decodes it at the offsets setCorrectionValue wrote. The
            // decoding happens even when ret is nonzero.
            ret = p_PmxPrivateCmd.configReadSynchronize(id, P_CORRECTION_VALUE_BASE_ADDR, 58, ref recvData);
            retBuf.uiAngleSprit = System.BitConverter.ToUInt16(recvData.receiveData, 0);
            retBuf.uiCurrentOffSetValue = System.BitConverter.ToUInt16(recvData.receiveData, 2);
            retBuf.uiTorqueCoefficient = System.BitConverter.ToUInt16(recvData.receiveData, 4);
            retBuf.uiOffSetValue = System.BitConverter.ToUInt16(recvData.receiveData, 6);
            for (i = 0; i < 20; i++)
            {
                // Torque entry i comes from offset 8 + 2i, so entry 19 is read from bytes 46 and
                // 47.
                retBuf.uiTorqueOffset[i] = System.BitConverter.ToUInt16(recvData.receiveData, (i * 2) + 8);
            }
            retBuf.uiTorqueLowSpeed = System.BitConverter.ToUInt16(recvData.receiveData, 48);
            retBuf.uiMinimumPercentage = System.BitConverter.ToUInt16(recvData.receiveData, 50);
            retBuf.uiCalculationPercentage = System.BitConverter.ToUInt16(recvData.receiveData, 52);
            retBuf.uiAdditionPercentage = System.BitConverter.ToUInt16(recvData.receiveData, 54);
            retBuf.uiYobi = System.BitConverter.ToUInt16(recvData.receiveData, 56);
            // The chunk reads reuse recvData. Each chunk's 60 values are stored into uiEncOffset
            // before its status is checked, and a nonzero status then ends the loop with that
            // code.
            if( ret == 0 )
            {
                for (i = 0; i < 6; i++)
                {
                    ret = p_PmxPrivateCmd.configReadSynchronize(id, (Int16)(P_CORRECTION_VALUE_BASE_ADDR + 58 + (i * 120)), 120, ref recvData);
                    for (int j = 0; j < 60; j++)
                    {
                        retBuf.uiEncOffset[(i*60)+j] = System.BitConverter.ToUInt16(recvData.receiveData, j * 2);
                    }

                    if (ret != 0)
                    {
                        break;
                    }

                }
            }
            return ret;
        }
        /// <summary>
        /// Of these twenty fields, setConfigValue and getConfigValue move fourteen.
        /// uiMotorStallTorque, uiMotorStallCur, uiSenceAdResolution, uiSenceAdRefVol,
        /// uiSenceShuntAdOffset and uiSenceVolGain are transferred by neither.
        /// </summary>
        public struct Config_Value
        {
            public Int16    uiMotorRatedVol;            //定格電圧 [×10V]
            public Int16    uiMotorNoloadCur;           //承認電流
            public Int16    uiMotorNoloadSpd;           //承認回転数
            public Int16    uiMotorRes;                 //巻線抵抗 [Ω]
            public Int16    uiMotorInrushTorque;        //突入電流時トルク[mNm]
            public Int16    uiMotorInrushCurrent;       //突入電流
            public Int16    uiMotorDrvUFETDTime;        //突入電流
            public Int16    uiMotorDrvDFETDTime;        //突入電流
            public Int16    uiSenceShuntRes;            //突入電流
            public Int16    uiSenceShuntGain;           //シャント抵抗アンプゲイン
            public UInt16   uMechanicalGearRatio;       //機械減速 [ 倍 ]
            public Int16    uiMechanicalGearEffiency;   //機械効率
            public Int16    uiBrakeConrolPos;           //かかり位置 [msec]
            public Int16    uiBrakeConrolPower;         //かかり電圧
            public Int16    uiMotorStallTorque;         //突入電流時トルク[mNm]
            public Int16    uiMotorStallCur;           //突入電流
            public Int16    uiSenceAdResolution;        //シャント抵抗アンプゲイン
            public Int16    uiSenceAdRefVol;            //機械減速 [ 倍 ]
            public Int16    uiSenceShuntAdOffset;        //機械効率
            public Int16    uiSenceVolGain; // 出力係数01
        };
        public short setConfigValue(byte id, Config_Value setBuf)
        {
            short ret;
            byte[] pushbuf;             // 送信用バッファ
            byte[] w_uiMotorRatedVol = new byte[2];                // 定格電圧 [×10V]
            byte[] w_uiMotorNoloadCur = new byte[2];               // 承認電流
            byte[] w_uiMotorNoloadSpd = new byte[2];               // 承認回転数
            byte[] w_uiMotorRes = new byte[2];                     // 巻線抵抗 [Ω]
            byte[] w_uiMotorInrushTorque = new byte[2];            // 突入電流時トルク[mNm]
            byte[] w_uiMotorInrushCurrent = new byte[2];           // 突入電流
            byte[] w_uiMotorDrvUFETDTime = new byte[2];            // 突入電流
            byte[] w_uiMotorDrvDFETDTime = new byte[2];            // 突入電流
            byte[] w_uiSenceShuntRes = new byte[2];                // 突入電流
            byte[] w_uiSenceVolGain = new byte[2];                 // シャント抵抗アンプゲイン
            byte[] w_uMechanicalGearRatio = new byte[2];           // 機械減速 [ 倍 ]
            byte[] w_uiMechanicalGearEffiency = new byte[2];       // 機械効率
            byte[] w_uiBrakeConrolPos = new byte[2];               // かかり位置 [msec]
            byte[] w_uiBrakeConrolPower = new byte[2];             // かかり電圧

            pushbuf = Array.Empty<byte>();

            w_uiMotorRatedVol = BitConverter.GetBytes(setBuf.uiMotorRatedVol);                // 定格電圧 [×10V]
            w_uiMotorNoloadCur = BitConverter.GetBytes(setBuf.uiMotorNoloadCur);               // 承認電流
            w_uiMotorNoloadSpd = BitConverter.GetBytes(setBuf.uiMotorNoloadSpd);               // 承認回転数
            w_uiMotorRes = BitConverter.GetBytes(setBuf.uiMotorRes);                     // 巻線抵抗 [Ω]
            w_uiMotorInrushTorque = BitConverter.GetBytes(setBuf.uiMotorInrushTorque);            // 突入電流時トルク[mNm]
            w_uiMotorInrushCurrent = BitConverter.GetBytes(setBuf.uiMotorInrushCurrent);           // 突入電流
            w_uiMotorDrvUFETDTime = BitConverter.GetBytes(setBuf.uiMotorDrvUFETDTime);            // 突入電流
            w_uiMotorDrvDFETDTime = BitConverter.GetBytes(setBuf.uiMotorDrvDFETDTime);            // 突入電流
            w_uiSenceShuntRes = BitConverter.GetBytes(setBuf.uiSenceShuntRes);                // 突入電流
            // The buffer named w_uiSenceVolGain carries uiSenceShuntGain, the tenth word at offset
            // 18, which getConfigValue reads back into uiSenceShuntGain.
            w_uiSenceVolGain = BitConverter.GetBytes(setBuf.uiSenceShuntGain);               // シャント抵抗アンプゲイン
            w_uMechanicalGearRatio = BitConverter.GetBytes(setBuf.uMechanicalGearRatio);           // 機械減速 [ 倍 ]
            w_uiMechanicalGearEffiency = BitConverter.GetBytes(setBuf.uiMechanicalGearEffiency);       // 機械効率
            w_uiBrakeConrolPos = BitConverter.GetBytes(setBuf.uiBrakeConrolPos);                // かかり位置 [msec]
            w_uiBrakeConrolPower = BitConverter.GetBytes(setBuf.uiBrakeConrolPower);


            // These fourteen two-byte values, joined in this order, form the 28-byte block written
            // at 2000. The order, not the P_CONFIG names, decides where each field sits.
            pushbuf = pushbuf.Concat(w_uiMotorRatedVol).ToArray();                // 定格電圧 [×10V]
            pushbuf = pushbuf.Concat(w_uiMotorNoloadCur).ToArray();               // 承認電流
            pushbuf = pushbuf.Concat(w_uiMotorNoloadSpd).ToArray();               // 承認回転数
            pushbuf = pushbuf.Concat(w_uiMotorRes).ToArray();                     // 巻線抵抗 [Ω]
            pushbuf = pushbuf.Concat(w_uiMotorInrushTorque).ToArray();            // 突入電流時トルク[mNm]
            pushbuf = pushbuf.Concat(w_uiMotorInrushCurrent).ToArray();           // 突入電流
            pushbuf = pushbuf.Concat(w_uiMotorDrvUFETDTime).ToArray();           // 突入電流
            pushbuf = pushbuf.Concat(w_uiMotorDrvDFETDTime).ToArray();            // 突入電流
            pushbuf = pushbuf.Concat(w_uiSenceShuntRes).ToArray();                // 突入電流
            pushbuf = pushbuf.Concat(w_uiSenceVolGain).ToArray();                 // シャント抵抗アンプゲイン
            pushbuf = pushbuf.Concat(w_uMechanicalGearRatio).ToArray();           // 機械減速 [ 倍 ]
            pushbuf = pushbuf.Concat(w_uiMechanicalGearEffiency).ToArray();       // 機械効率
            pushbuf = pushbuf.Concat(w_uiBrakeConrolPos).ToArray();               // かかり位置 [msec]
            pushbuf = pushbuf.Concat(w_uiBrakeConrolPower).ToArray();             // かかり電圧

            ret = p_PmxPrivateCmd.configWriteSynchronize(id, P_CONFIG_INFO_BASE_ADDR, pushbuf);
            return ret;
        }

        public short getConfigValue(byte id, ref Config_Value retBuf)
        {
            short ret;
            PmxReceiveDatas recvData;
            recvData = new PmxReceiveDatas();

            // Fields are decoded only when recvData.status is 0; otherwise retBuf keeps its
            // incoming values. The method returns that status, not ret.
            ret = p_PmxPrivateCmd.configReadSynchronize(id, P_CONFIG_INFO_BASE_ADDR, P_CONFIG_INFO_SIZE, ref recvData);

            if (recvData.status == 0)
            {
                // Offsets run 0, 2, …, 26 in the order setConfigValue writes. Several constants
                // serve here only as those numbers; for example, P_CONFIG_MOTORRES_ADDR (10)
                // locates uiMotorInrushCurrent.
                retBuf.uiMotorRatedVol = BitConverter.ToInt16(recvData.receiveData,P_CONFIG_MOTORRATEDVOL_ADDR);
                retBuf.uiMotorNoloadCur = BitConverter.ToInt16(recvData.receiveData, 2);
                retBuf.uiMotorNoloadSpd = BitConverter.ToInt16(recvData.receiveData, 4);
                retBuf.uiMotorRes = BitConverter.ToInt16(recvData.receiveData, 6);
                retBuf.uiMotorInrushTorque = BitConverter.ToInt16(recvData.receiveData, 8);
                retBuf.uiMotorInrushCurrent = BitConverter.ToInt16(recvData.receiveData, P_CONFIG_MOTORRES_ADDR);
                retBuf.uiMotorDrvUFETDTime = BitConverter.ToInt16(recvData.receiveData, P_CONFIG_MOTORDRVUFETRES_ADDR);
                retBuf.uiMotorDrvDFETDTime = BitConverter.ToInt16(recvData.receiveData, P_CONFIG_MOTORDRVDFETRES_ADDR);
                retBuf.uiSenceShuntRes = BitConverter.ToInt16(recvData.receiveData, P_CONFIG_MOTORDRVUFETDTIME_ADDR);
                retBuf.uiSenceShuntGain = BitConverter.ToInt16(recvData.receiveData, P_CONFIG_MOTORDRVDFETDTIME_ADDR);
                retBuf.uMechanicalGearRatio = BitConverter.ToUInt16(recvData.receiveData, P_CONFIG_MECHANICALGEARRATIO_ADDR);
                retBuf.uiMechanicalGearEffiency = BitConverter.ToInt16(recvData.receiveData, P_CONFIG_MECHANICALGEAREFFIENCY_ADDR);
                retBuf.uiBrakeConrolPos = BitConverter.ToInt16(recvData.receiveData, P_CONFIG_BRAKECONTROLPOS_ADDR);
                retBuf.uiBrakeConrolPower = BitConverter.ToInt16(recvData.receiveData, P_CONFIG_BRAKECONTROLPOWR_ADDR);
            }
            return recvData.status;
        }


        /// <summary>
        /// Run init() before getDeviceInfo, which writes into aModelName by index.
        /// </summary>
        public struct DeviceInfo
        {
            public Byte[] aModelName;                       // 型式
            public UInt32 ulModelVer;		                // Verm-m-b形式
            public UInt32 ulWriteDate;                      // 20220531
            public UInt32 ulLotNumber;
            public UInt32 ulUpDateWrite;
            public void init()
            {
                aModelName = new byte[P_DEVICE_NAME_SIZE];
            }
        };
        public short getDeviceInfo(byte id, ref DeviceInfo retBuf)
        {
            short ret;
            int i = 0;
            PmxReceiveDatas recvData;
            recvData = new PmxReceiveDatas();

            ret = p_PmxPrivateCmd.configReadSynchronize(id, P_DEVICE_INFO_BASE_ADDR, P_DEVICE_INFO_SIZE, ref recvData);

            // retBuf is filled only on status 0: raw name bytes from offsets 0–19, then four
            // UInt32 values in host byte order from offsets 20, 24, 28 and 32.
            if (recvData.status == 0)
            {
                for (i = 0; i < P_DEVICE_NAME_SIZE; i++)
                {
                    retBuf.aModelName[i] = recvData.receiveData[P_DEVICE_NAME_ADDR + i];
                }
                retBuf.ulModelVer = BitConverter.ToUInt32(recvData.receiveData, P_DEVICE_MODEL_VER_ADDR);
                retBuf.ulWriteDate = BitConverter.ToUInt32(recvData.receiveData, P_DEVICE_WRITE_DATE_ADDR);
                retBuf.ulLotNumber = BitConverter.ToUInt32(recvData.receiveData, P_DEVICE_LOT_NUMBER_ADDR);
                retBuf.ulUpDateWrite = BitConverter.ToUInt32(recvData.receiveData, P_DEVICE_UP_DATE_ADDR);
            }
            return recvData.status;
        }

        public  bool setInternalOffset()
        {
          return true;
        }

        public bool setInternalZero()
        {
            return true;
        }

        public bool getConfig()
        {
            return true;
        }

        public bool setConfig()
        {
            return true;
        }
        public bool setSerialNum()
        {
            return true;
        }

        /// <summary>
        /// This and the following short-returning wrappers each pass their arguments to one
        /// PmxPrivateCmdClass method and return its result unchanged.
        /// </summary>
        public short loadConfig(byte id)
        {
            return p_PmxPrivateCmd.configLoadSynchronize(id);
        }

        public short saveConfig(byte id)
        {
            return p_PmxPrivateCmd.configSaveSynchronize(id);
        }

        public bool allReset()
        {
            return true;
        }


        public short setSerialNum(byte id,UInt32 sno, byte option)
        {
            return p_PmxPrivateCmd.serialWriteSynchronize(id, sno, option);
        }

        public short InstallStart(byte id, UInt32 seral)
        {
            return p_PmxPrivateCmd.installStartSynchronize(id, seral);
        }

        /// <summary>
        /// The in modifier only blocks reassigning the reference; the callee can still change the
        /// array's contents.
        /// </summary>
        public short INSTALL(byte id, UInt32 seral, UInt32 adres, in byte[] DataBuf)
        {
            return p_PmxPrivateCmd.installSynchronize(id, seral,adres, DataBuf);
        }
        public short Calibration(byte id, byte opsion)
        {
            return p_PmxPrivateCmd.CalibrationSynchronize(id, opsion);
        }

        public short setCorrectioStart(byte id, byte mode)
        {
            return p_PmxPrivateCmd.CorrectioStartSynchronize(id,mode);
        }

        public short AllDataInit(byte id)
        {
            return p_PmxPrivateCmd.allReset(id);
        }

        public short getMemVariableLength(byte id, Int16 addres, ref byte[] dat)
        {
            short ret;

            PmxReceiveDatas recvData;
            //送信データ
            recvData = new PmxReceiveDatas();
            // The count is narrowed to a byte, so only lengths up to 255 are requested as given.
            // dat is filled from the reply only when recvData.status is 0, and that status is
            // returned.
            ret = p_PmxPrivateCmd.configReadSynchronize(id, addres, (byte)dat.Length, ref recvData);
            if (recvData.status == 0)
            {
                for( int i = 0; i < dat.Length; i++ )
                {

                    dat[i] = recvData.receiveData[i];
                }
            }
            return recvData.status;

        }
        /// <summary>
        /// Writes dat unchanged at addres and returns the command object's result.
        /// </summary>
        public short setMemVariableLength(byte id, Int16 addres, byte[] dat)
        {
            short ret;
            ret = p_PmxPrivateCmd.configWriteSynchronize(id, addres, dat);
            return ret;
        }

        /// <summary>
        /// One-byte form of setMemVariableLength.
        /// </summary>
        public short setConfigMemByte(byte id, Int16 addres, byte dat)
        {
            short ret;
            byte[] sendBuf = new byte[1];
            sendBuf[0] = dat;

            ret = p_PmxPrivateCmd.configWriteSynchronize(id, addres, sendBuf);
            return ret;
        }

        /// <summary>
        /// dat keeps its incoming value unless the status is 0.
        /// </summary>
        public short getConfigMemByte(byte id, Int16 addres, ref byte dat)
        {
            short ret;
            PmxReceiveDatas recvData;
            //送信データ
            recvData = new PmxReceiveDatas();

            ret = p_PmxPrivateCmd.configReadSynchronize(id, addres, 1, ref recvData);
            if (recvData.status == 0)
            {
                dat = recvData.receiveData[0];
            }
            return recvData.status;
        }

        /// <summary>
        /// Joins the two bytes in host byte order, so bytes 34 12 give 0x1234 on a little-endian
        /// machine.
        /// </summary>
        public short getConfigMemWord(byte id, Int16 addres, ref UInt16 dat)
        {
            short ret;
            PmxReceiveDatas recvData;
            recvData = new PmxReceiveDatas();

            ret = p_PmxPrivateCmd.configReadSynchronize(id, addres, 2, ref recvData);
            if (recvData.status == 0)
            {
                dat = BitConverter.ToUInt16( recvData.receiveData,0);
            }
            return recvData.status;
        }
        /// <summary>
        /// Sends the two BitConverter bytes of dat, so it round-trips with getConfigMemWord on the
        /// same byte order.
        /// </summary>
        public short setConfigMemWord(byte id, Int16 addres, UInt16 dat)
        {
            short ret;
            //送信データ
            byte[] pushbuf = Array.Empty<byte>();

            pushbuf = pushbuf.Concat(BitConverter.GetBytes(dat)).ToArray();

            ret = p_PmxPrivateCmd.configWriteSynchronize(id, addres, pushbuf);
            return ret;
        }
        /********************************************************
       * @brief 補正完了情報取得
       * @param ret : 取得した値
       * @return 正常:0 異常:1
       * @detail
       *
       ********************************************************/
        public short getCorrectiInfo(ref short opt)
        {
            // Waits for data through a new PmxBaseClass instance's ReceivingWait into a 100-byte
            // buffer. Success needs that call to return 0 and fixed values in bytes 0, 1 and 4.
            short ret = 1;
            byte[] rdata = new byte[100];
            PmxBaseClass s = new PmxBaseClass();
            ret = s.ReceivingWait(ref rdata, 10);
            if (ret == 0)
            {
                if (rdata[0] == 0xFC && rdata[1] == 0xFC && rdata[4] == 0xFA)
                {
                    try
                    {
                        // opt is the Int16 formed from bytes 6 and 7 in host byte order.
                        opt = System.BitConverter.ToInt16(rdata, 6);
                        ret = 0;
                    }
                    catch
                    {
                        opt = -1;
                        ret = 1;
                    }
                }
                else { opt = -1;ret = 1; }
            }
            else
            {
                // When ReceivingWait fails, opt keeps its incoming value; only a failed byte check
                // or conversion sets it to -1.
                ret = 1;
            }
            return ret;
        }

    }
}
