using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace PmxSerialLibrary.Tests
{
    /// <summary>
    /// Makes a socat pair of serial lines, starts the servo stand-in on one end and opens the other
    /// with PmxHardSerialClass, once for every test of the "servo" collection. The port is static
    /// in PmxHardSerialClass, so those tests run one at a time.
    /// </summary>
    public sealed class ServoFixture : IDisposable
    {
        public const byte Id = 1;
        public const uint Serial = 20221201;
        public readonly string HostPort;
        readonly string dir = Directory.CreateTempSubdirectory("pmx").FullName;
        readonly Process socat;
        readonly Process stub;

        public ServoFixture()
        {
            HostPort = Path.Combine(dir, "pmx-host");
            string servoPort = Path.Combine(dir, "pmx-servo");
            socat = Process.Start("socat", $"pty,raw,echo=0,link={HostPort} pty,raw,echo=0,link={servoPort}");
            for (int i = 0; i < 50 && !File.Exists(servoPort); i++)
            {
                Thread.Sleep(100);
            }
            stub = Process.Start("dotnet", $"{Path.Combine(AppContext.BaseDirectory, "PmxServoStub.dll")} {servoPort} {Id} {Serial}");
            new PmxHardSerialClass().Open(HostPort, 115200);
            // The stand-in answers once its runtime has started and its port is open.
            for (int i = 0; i < 100 && new PmxBaseClass().getSerialNumber(Id) != Serial; i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            new PmxHardSerialClass().Close();
            stub.Kill();
            socat.Kill();
            Directory.Delete(dir, true);
        }
    }

    [CollectionDefinition("servo")]
    public class ServoCollection : ICollectionFixture<ServoFixture>
    {
    }

    /// <summary>
    /// The library's classes as a user's program makes them, against the stand-in.
    /// </summary>
    public abstract class ServoTest
    {
        protected const byte Id = ServoFixture.Id;
        protected const uint Serial = ServoFixture.Serial;
        protected readonly ServoFixture servo;
        protected readonly PmxHardSerialClass serial = new PmxHardSerialClass();
        protected readonly PmxBaseClass pmx = new PmxBaseClass();
        protected readonly PmxPrivateBaseClass maintenance = new PmxPrivateBaseClass();

        protected ServoTest(ServoFixture servo)
        {
            this.servo = servo;
        }

        protected byte[] readMemory(short adres, int length)
        {
            byte[] dat = new byte[length];
            Assert.Equal(0, pmx.getMemVariableLength(Id, adres, ref dat));
            return dat;
        }

        /// <summary>
        /// Reboots servo id, which restarts 1000 ms after its reply.
        /// </summary>
        protected void reboot(byte id)
        {
            Assert.Equal(0, pmx.reboot(id));
            Thread.Sleep(1500);
        }
    }
}
