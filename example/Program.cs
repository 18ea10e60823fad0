// The library's example: opens the port named on the command line, reads the serial number and
// the device information of servo 1, switches its torque on, sets a position, reads it back and
// closes the port.
//   dotnet run --project example -- pmx-host
using System;
using System.Text;
using PmxSerialLibrary;

namespace PmxExample
{
    class Program
    {
        static int Main(string[] args)
        {
            const byte id = 1;
            PmxHardSerialClass serial = new PmxHardSerialClass();
            PmxBaseClass pmx = new PmxBaseClass();
            PmxBaseClass.PmxDeviceDatas device = new PmxBaseClass.PmxDeviceDatas();
            PmxCmdClass.PmxReceiveMotorDatas motor = new PmxCmdClass.PmxReceiveMotorDatas();

            if (!serial.Open(args[0], 115200))
            {
                Console.WriteLine($"cannot open {args[0]}");
                return 1;
            }
            Console.WriteLine($"serial number: {pmx.getSerialNumber(id)}");
            device.init();
            short status = pmx.getDeviceInfo(id, ref device);
            Console.WriteLine($"device info: status {status}, model {Encoding.ASCII.GetString(device.aModelName).TrimEnd('\0')}, version 0x{device.ulModel_Ver:X8}");
            Console.WriteLine($"torque on: status {pmx.setTorqueOn(id)}");
            Console.WriteLine($"set position 1500: status {pmx.setPositon(id, 1500, ref motor)}");
            status = pmx.getPosition(id, ref motor);
            Console.WriteLine($"position: status {status}, value {motor.Position}");
            serial.Close();
            return 0;
        }
    }
}
