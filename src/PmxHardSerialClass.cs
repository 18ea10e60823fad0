/*
 * Wraps one serial port for request and reply exchanges with a device. The port and a 2048-byte
 * receive buffer are static, so every instance and both static methods share them. Open creates a
 * fresh port with 8 data bits, one stop bit, no handshake and 200 ms read and write timeouts.
 * Synchronize clears both port buffers, sends a request and reads a fixed number of reply bytes
 * one at a time before copying them to the caller; ReceivingProcess does the same read without
 * sending. Both need a prior successful Open, and on any failure they return false with the
 * caller's buffer zeroed over revlen bytes.
 */
using System;

namespace PmxSerialLibrary
{
    public class PmxHardSerialClass
    {
        /// <summary>
        /// Static, so the port opened through any instance is the one Synchronize and
        /// ReceivingProcess use; Open replaces this reference instead of reopening it.
        /// </summary>
        private static System.IO.Ports.SerialPort _serialPort = new System.IO.Ports.SerialPort();
        //受信用バッファ
        private static byte[] _rxdata = new byte[2048];

        //通信エラーコード
        public enum ComError
        {
            TIMEOUT = 1,
        }

        /// <summary>
        /// Byte offsets within a frame: PtrID is 2, PtrLength is 3 and PtrCMD is 4, so two bytes
        /// come before the ID.
        /// </summary>
        public enum BuffPtr
        {
            PtrHeader = 0,                          //ヘッダ部から読出し開始アドレス
            PtrID = 0 + 2,                          //IDを格納する場所のアドレス
            PtrLength = 0 + 2 + 1,                  //バイト数を格納する場所のアドレス
            PtrCMD = 0 + 2 + 1 + 1,                 //コマンドを格納する場所のアドレス
        };

        public PmxHardSerialClass()
        {


        }

        public bool Open(string PoartName, int baudrate)
        {
            // A fresh SerialPort is built on every call; the previous one is closed first.
            _serialPort.Close();
            _serialPort = new System.IO.Ports.SerialPort();
            try {
                _serialPort.PortName = PoartName;
                _serialPort.BaudRate = baudrate;
                _serialPort.Parity = System.IO.Ports.Parity.None;
                _serialPort.DataBits = 8;
                _serialPort.StopBits = System.IO.Ports.StopBits.One;
                _serialPort.Handshake = System.IO.Ports.Handshake.None;
                _serialPort.ReadBufferSize = 8000;                           //読み込み用バッファサイズ設定
                // Each ReadByte in the static readers waits at most this long, so a reply that
                // stops early fails 200 ms after its last byte.
                _serialPort.ReadTimeout = 200;
                _serialPort.WriteTimeout = 200;
                _serialPort.Open();
                return true;
            }
            catch {

                // Any failure, such as an unknown or busy port name, returns false and leaves an
                // unopened port in _serialPort, so isOpen then reports false.
                return false;
            }
        }

        /// <summary>
        /// Same as the two-argument Open, except that the caller chooses the parity instead of it
        /// being fixed to None.
        /// </summary>
        public bool Open(string PoartName, int baudrate,System.IO.Ports.Parity parity)
        {
            _serialPort.Close();
            _serialPort = new System.IO.Ports.SerialPort();

            try {
                _serialPort.PortName = PoartName;
                _serialPort.BaudRate = baudrate;
                _serialPort.Parity = parity;
                _serialPort.DataBits = 8;
                _serialPort.StopBits = System.IO.Ports.StopBits.One;
                _serialPort.Handshake = System.IO.Ports.Handshake.None;
                _serialPort.ReadBufferSize = 8000;                           //読み込み用バッファサイズ設定
                _serialPort.ReadTimeout = 200;
                _serialPort.WriteTimeout = 200;
                _serialPort.Open();
                return true;
            }
            catch {

                return false;
            }
        }

        /// <summary>
        /// Returns false without acting when the port is not open; returns true only when this call
        /// closed it.
        /// </summary>
        public bool Close()
        {
            if (_serialPort == null)
            {
                return false;
            }
            if (!_serialPort.IsOpen)
            {
                return false;
            }
            _serialPort.Close();
            return true;
        }

        public bool isOpen()
        {
            if (_serialPort == null)
            {
                return false;
            }
            if (!_serialPort.IsOpen)
            {
                return false;
            }
            return true;
        }

        /**
       * @brief ドライバと同期をとる
       * @param src : 送り情報
       * @param sendlen : 送り情報
       * @param dest : 受け情報
       * @param revlen : 受け情報
       * @return 正常:true 異常:false
       */
        public static bool Synchronize(byte[] src, byte sendlen, ref byte[] dest, byte revlen)
        {
            // dest must hold at least revlen bytes and src at least sendlen bytes.
            if (_serialPort == null)
            {
                return false;
            }
            if (!_serialPort.IsOpen)
            {
                return false;
            }

            try {
            // Clearing both buffers first drops stale bytes from an earlier exchange, so the reply
            // read below starts with the answer to this request.
            _serialPort.DiscardInBuffer();//受信バッファクリア	
            _serialPort.DiscardOutBuffer();//送信バッファクリア
            _serialPort.Write(src, 0, sendlen);//送信

                //データ受信待ち
                int i;
                // Reads exactly revlen bytes. For revlen = 10 with only 6 bytes arriving, the
                // seventh ReadByte times out and the call returns false.
                for (i = 0; i < revlen; ++i)
                {
                    try
                    {
                        _rxdata[i] = (byte)_serialPort.ReadByte();
                    }
                    catch (System.TimeoutException)
                    {
                        _serialPort.DiscardInBuffer();//受信バッファクリア	
                        _serialPort.DiscardOutBuffer();//送信バッファクリア
                        for (i = 0; i < revlen; ++i) { dest[i] = 0; }
                        return false;
                    }
                    catch (Exception)
                    {
                        _serialPort.DiscardInBuffer();//受信バッファクリア	
                        _serialPort.DiscardOutBuffer();//送信バッファクリア
                        for (i = 0; i < revlen; ++i) { dest[i] = 0; }
                        return false;
                    }
                }
                // dest is written only after all revlen bytes have arrived, so a partial reply
                // never reaches the caller.
                for (i = 0; i < revlen; ++i)
                {
                    dest[i] = _rxdata[i];
                }

            }
            catch
            {
                // Reached when Write or a buffer discard throws; dest is zeroed over revlen bytes,
                // as in the read failures.
                _serialPort.DiscardInBuffer();//受信バッファクリア	
                _serialPort.DiscardOutBuffer();//送信バッファクリア
                for (int i = 0; i < revlen; i++) { dest[i] = 0; }
                return false;
            }
            return true;
        }

        /**
       * @brief ドライバのデータ受信待ち
       * @param dest : 受け情報
       * @param revlen : 受け情報
       * @return 正常:true 異常:false
       */
        public static bool ReceivingProcess(ref byte[] dest, byte revlen)
        {

            // Uses the same read loop as Synchronize, but nothing is sent and the input buffer is
            // not cleared first, so bytes already waiting count toward revlen.
            if (_serialPort == null)
            {
                return false;
            }
            if (!_serialPort.IsOpen)
            {
                return false;
            }

            try
            {
                //データ受信待ち
                int i;
                for (i = 0; i < revlen; ++i)
                {
                    try
                    {
                        _rxdata[i] = (byte)_serialPort.ReadByte();
                    }
                    catch (System.TimeoutException) //タイムアウト
                    {
                        _serialPort.DiscardInBuffer();//受信バッファクリア	
                        _serialPort.DiscardOutBuffer();//送信バッファクリア
                        for (i = 0; i < revlen; ++i) { dest[i] = 0; }
                        return false;
                    }
                    catch (Exception)
                    {
                        _serialPort.DiscardInBuffer();//受信バッファクリア	
                        _serialPort.DiscardOutBuffer();//送信バッファクリア
                        for (i = 0; i < revlen; ++i) { dest[i] = 0; }
                        return false;
                    }
                }
                for (i = 0; i < revlen; ++i)
                {
                    dest[i] = _rxdata[i];
                }

            }
            catch
            {
                // Unlike the inner handlers, this path zeroes dest without discarding the port
                // buffers.
                for (int i = 0; i < revlen; i++) { dest[i] = 0; }
                return false;
            }
            return true;
        }

    }
}
