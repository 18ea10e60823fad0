/*
 * Drives the port and motor commands of PmxHardSerialClass and PmxBaseClass against the servo at
 * the far end of the socat pair that ServoFixture sets up. Each command is checked by reading the
 * servo's memory, or the fields of the reply, back. All tests in the collection share one fixture
 * and one open port, so whatever a test leaves in the servo's memory carries into later tests. The
 * port test therefore ends with the port open again.
 */
using System.IO;
using System.IO.Ports;
using System.Linq;
using Xunit;
using static PmxSerialLibrary.PmxBaseClass;

namespace PmxSerialLibrary.Tests
{
    [Collection("servo")]
    public class MotorTests : ServoTest
    {
        public MotorTests(ServoFixture servo) : base(servo)
        {
        }

        [Fact]
        public void PortClosesOnceAndOpensWithEitherOverload()
        {
            // HostPort is a symlink made by socat, so it is resolved to the pty device it points
            // at; open descriptors point at that device, not at the link.
            string pty = File.ResolveLinkTarget(servo.HostPort, false).FullName;
            // Counts this process's descriptors under /proc/self/fd whose target is the pty. A
            // descriptor that closes between listing and resolving throws IOException and is
            // counted as no match.
            int handles() => Directory.GetFiles("/proc/self/fd").Count(fd => { try { return File.ResolveLinkTarget(fd, false)?.FullName == pty; } catch (IOException) { return false; } });

            Assert.True(serial.Open(servo.HostPort, 115200));
            // A second Open on a port that is already open still returns true, and the count below
            // shows it adds no second descriptor.
            Assert.True(serial.Open(servo.HostPort, 115200, Parity.None));
            Assert.Equal(1, handles());
            Assert.True(serial.isOpen());
            Assert.True(serial.Close());
            Assert.False(serial.isOpen());
            // Closing an already closed port returns false and leaves no descriptor behind.
            Assert.False(serial.Close());
            Assert.Equal(0, handles());

            // Reading the serial number after each reopen shows that the link works through either
            // Open overload, not just that isOpen reports true.
            Assert.True(serial.Open(servo.HostPort, 115200, Parity.None));
            Assert.True(serial.isOpen());
            Assert.Equal(Serial, pmx.getSerialNumber(Id));
            serial.Close();
            // Both overloads leave the port open at 115200 for the tests that run after this one.
            Assert.True(serial.Open(servo.HostPort, 115200));
            Assert.Equal(Serial, pmx.getSerialNumber(Id));
        }

        [Fact]
        public void TorqueCommandsSetTheTorqueSwitch()
        {
            // Each switch command must land as its MotorWriteOption value in the single
            // run-control byte. The last one leaves that byte at TorqueOFF.
            Assert.Equal(0, pmx.setTorqueOn(Id));
            Assert.Equal((byte)PmxCmdClass.MotorWriteOption.TorqueON, readMemory(RW_MOTOR_CONTROL_RUN_ADDR, 1)[0]);
            Assert.Equal(0, pmx.setHold(Id));
            Assert.Equal((byte)PmxCmdClass.MotorWriteOption.Hold, readMemory(RW_MOTOR_CONTROL_RUN_ADDR, 1)[0]);
            Assert.Equal(0, pmx.setBrake(Id));
            Assert.Equal((byte)PmxCmdClass.MotorWriteOption.Braek, readMemory(RW_MOTOR_CONTROL_RUN_ADDR, 1)[0]);
            Assert.Equal(0, pmx.setFree(Id));
            Assert.Equal((byte)PmxCmdClass.MotorWriteOption.TorqueOFF, readMemory(RW_MOTOR_CONTROL_RUN_ADDR, 1)[0]);
        }

        [Fact]
        public void EachControlModeTakesItsTargetAndReadsItBack()
        {
            PmxCmdClass.PmxReceiveMotorDatas ret = new PmxCmdClass.PmxReceiveMotorDatas();
            // Torque is switched on before any targets are written.
            Assert.Equal(0, pmx.setTorqueOn(Id));

            // Each block sets the control-mode byte first, then writes a target with the matching
            // setter and reads it back through the matching getter into the same ret.
            pmx.setMemByte(Id, RW_MOTOR_CONTROL_MOTION_ADDR, (byte)MotorControl.Position);
            Assert.Equal(0, pmx.setPositon(Id, 1500, ref ret));
            Assert.Equal(0, pmx.getPosition(Id, ref ret));
            Assert.Equal(1500, ret.Position);
            pmx.setMemByte(Id, RW_MOTOR_CONTROL_MOTION_ADDR, (byte)MotorControl.Speed);
            Assert.Equal(0, pmx.setSpeed(Id, -300, ref ret));
            Assert.Equal(0, pmx.getSpeed(Id, ref ret));
            Assert.Equal(-300, ret.Speed);
            pmx.setMemByte(Id, RW_MOTOR_CONTROL_MOTION_ADDR, (byte)MotorControl.Current);
            Assert.Equal(0, pmx.setCurrent(Id, 420, ref ret));
            Assert.Equal(0, pmx.getCurrent(Id, ref ret));
            Assert.Equal(420, ret.Current);
            pmx.setMemByte(Id, RW_MOTOR_CONTROL_MOTION_ADDR, (byte)MotorControl.Torque);
            Assert.Equal(0, pmx.setTorque(Id, 77, ref ret));
            Assert.Equal(0, pmx.getTorque(Id, ref ret));
            Assert.Equal(77, ret.Torque);
            pmx.setMemByte(Id, RW_MOTOR_CONTROL_MOTION_ADDR, (byte)MotorControl.PwmOutPut);
            Assert.Equal(0, pmx.setPwmDuty(Id, -900, ref ret));
            Assert.Equal(0, pmx.getPwmDuty(Id, ref ret));
            Assert.Equal(-900, ret.Pwm);

            // The Response mask asks for Position and Pwm in one exchange. Pwm is expected to
            // still be -900, the duty left by the PWM block, because only the mode and the
            // position target change here.
            pmx.setMemByte(Id, RW_MOTOR_CONTROL_MOTION_ADDR, (byte)MotorControl.Position);
            PmxCmdClass.PmxSendMotorDatas target = new PmxCmdClass.PmxSendMotorDatas();
            target.Position = -2500;
            target.Response = PmxCmdClass.MotorResponse.Position | PmxCmdClass.MotorResponse.Pwm;
            Assert.Equal(0, pmx.setMotorControl(Id, target, ref ret));
            Assert.Equal(-2500, ret.Position);
            Assert.Equal(-900, ret.Pwm);
        }

        [Fact]
        public void MotorReadsReturnEachAskedValueInItsField()
        {
            PmxCmdClass.PmxReceiveMotorDatas ret = new PmxCmdClass.PmxReceiveMotorDatas();
            // Known values are placed straight into the present-value registers: temperature as
            // the little-endian word {41, 0}, and voltage 11952 as a short.
            pmx.setMemVariableLength(Id, R_PRESENTVALUE_BASE_ADDR + R_PRESENT_MOTORTEMP_ADDR, new byte[] { 41, 0 });
            pmx.setMemVariableLength(Id, R_PRESENTVALUE_BASE_ADDR + R_PRESENT_IINPUTVOLT_ADDR, System.BitConverter.GetBytes((short)11952));

            Assert.Equal(0, pmx.getMotorTemp(Id, ref ret));
            Assert.Equal(41, ret.Temperature);
            Assert.Equal(0, pmx.getVoltage(Id, ref ret));
            Assert.Equal(11952, ret.Voltage);
            // Two response flags ORed together fetch both values in one call, and each value goes
            // into its own field.
            Assert.Equal(0, pmx.getMotorControl(Id, (byte)(PmxCmdClass.MotorResponse.Temperature | PmxCmdClass.MotorResponse.Voltage), ref ret));
            Assert.Equal(41, ret.Temperature);
            Assert.Equal(11952, ret.Voltage);
            // The MotorResponse flag is cast to MotorReadOption, and the assertion expects that
            // same number to select the voltage.
            Assert.Equal(0, pmx.getMotorParam(Id, (PmxCmdClass.MotorReadOption)PmxCmdClass.MotorResponse.Voltage, ref ret));
            Assert.Equal(11952, ret.Voltage);
        }
    }
}
