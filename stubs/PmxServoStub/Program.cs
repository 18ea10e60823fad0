// Stand-in for the servo hardware, not a servo: opens its end of a serial line and answers the
// library's frames as one servo would.
//   dotnet run --project stubs/PmxServoStub -- <port> [id] [serial]
using System;
using System.IO.Ports;
using System.Threading;

namespace PmxServoStub
{
    public class Program
    {
        public static void Main(string[] args)
        {
            byte id = args.Length > 1 ? byte.Parse(args[1]) : (byte)1;
            uint serial = args.Length > 2 ? uint.Parse(args[2]) : 20221201;
            PmxServo servo = new PmxServo(id, serial);
            SerialPort port = new SerialPort(args[0], 115200);

            port.Open();
            Console.WriteLine($"PmxServoStub: servo {id}, serial number {serial}, on {args[0]}");
            while (true)
            {
                byte[] frame = readFrame(port);
                byte[] reply = frame == null ? null : servo.Answer(frame);
                if (reply == null)
                {
                    continue;
                }
                port.Write(reply, 0, reply.Length);
                if (servo.Notice != null)
                {
                    // The correction runs a little while before its notice goes out.
                    Thread.Sleep(50);
                    port.Write(servo.Notice, 0, servo.Notice.Length);
                    servo.Notice = null;
                }
                if (servo.RebootDelay >= 0)
                {
                    // Frames that arrive before the restart are lost.
                    Thread.Sleep(servo.RebootDelay);
                    servo.Reboot();
                    port.DiscardInBuffer();
                    Console.WriteLine($"PmxServoStub: rebooted as servo {servo.Id}");
                }
            }
        }

        /// <summary>
        /// Reads one frame: two equal header bytes, ID, the length of the whole frame, then the
        /// rest. A frame that stalls for 100 ms is dropped (null).
        /// </summary>
        static byte[] readFrame(SerialPort port)
        {
            port.ReadTimeout = SerialPort.InfiniteTimeout;
            byte[] head = { (byte)port.ReadByte(), 0, 0, 0 };
            port.ReadTimeout = 100;
            try
            {
                for (int i = 1; i < head.Length; i++)
                {
                    head[i] = (byte)port.ReadByte();
                }
                if (head[1] != head[0] || head[3] < 8)
                {
                    return null;
                }
                byte[] frame = new byte[head[3]];
                head.CopyTo(frame, 0);
                for (int i = head.Length; i < frame.Length; i++)
                {
                    frame[i] = (byte)port.ReadByte();
                }
                return frame;
            }
            catch (TimeoutException)
            {
                return null;
            }
        }
    }
}
