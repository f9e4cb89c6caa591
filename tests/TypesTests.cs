/*
 * xUnit tests that pin down how the library's drive, S120 module and project types derive names,
 * addresses, order-number fields and file paths. Each test builds an object through its
 * constructor or object initializer, then asserts on values the type computes. The expectations
 * therefore describe derivation rules rather than stored input.
 */
using tiaOpennessLib.Types;
using tiaOpennessLib.Types.S120System;
using Xunit;
using static tiaOpennessLib.Enum.S120;
using static tiaOpennessLib.Enum.TIA;

namespace tiaOpennessLib.Tests
{
    public class TypesTests
    {
        [Fact]
        public void DriveAddressAndProfinetNameComeFromThePlcAddressAndDriveNumber()
        {
            var drive = new DriveObject(2, "10.0.0.8");
            Assert.Equal("Drive_2", drive.name);
            Assert.Equal("drive_2", drive.profinetName);
            // The drive address adds the drive number to the last octet of the PLC address: 8 + 2
            // gives 10.
            Assert.Equal("10.0.0.10", drive.ipAddress);
            // SetIpAddress recomputes the address from the new number and PLC address, so 250 + 3
            // gives 253 whatever the constructor set.
            drive.SetIpAddress(3, "192.168.1.250");
            Assert.Equal("192.168.1.253", drive.ipAddress);
        }

        [Fact]
        public void S120ControlUnitIsNamedAfterItsDriveNumber()
        {
            var driveSystem = new S120DriveSystem(3);
            Assert.Equal("Drive_3", driveSystem.controlUnit.name);
            Assert.Equal("drive_3", driveSystem.controlUnit.profinetName);
            Assert.Equal("CU320-2 PN (6SL3040-1MA01-0Axx) V5.1.1", driveSystem.controlUnit.description);
        }

        /// <summary>
        /// Each row sets only orderNo. Power rating, line module type, DRIVE-CLiQ flag and
        /// description are all expected to follow from it, and an unrecognised number gives -1 with
        /// "invalid part number".
        /// </summary>
        [Theory]
        [InlineData("6SL3x3x-6xxxx-xxxx", 0, LineModuleType.SLM, true, "SLM (6SL3x3x-6xxxx-xxxx)")]
        [InlineData("6SL3130-7TE21-6Axx", 16, LineModuleType.ALM, true, "16kW ALM (6SL3130-7TE21-6Axx)")]
        [InlineData("6SL3130-1TE31-2Axx", 120, LineModuleType.BLM, true, "120kW BLM (6SL3130-1TE31-2Axx)")]
        [InlineData("6SL3130-6AE21-0Axx", 10, LineModuleType.SLM, false, "N/A")]
        [InlineData("6SL3130-9TE99-9Axx", -1, LineModuleType.SLM, false, "invalid part number")]
        public void LineModuleDecodesItsOrderNumber(string orderNo, int powerRating, LineModuleType type, bool driveCliq, string description)
        {
            var lineModule = new LineModule { orderNo = orderNo };
            Assert.Equal(powerRating, lineModule.powerRating);
            Assert.Equal(type, lineModule.type);
            Assert.Equal(driveCliq, lineModule.driveCliq);
            Assert.Equal(description, lineModule.description);
        }

        /// <summary>
        /// Assigning a type rewrites the order number's character after the dash: 6 becomes 1 for
        /// BLM, then 1 becomes 7 for ALM. The description follows the rewritten number.
        /// </summary>
        [Fact]
        public void LineModuleTypeRewritesCharacter8()
        {
            var lineModule = new LineModule { orderNo = "6SL3130-6TE24-0Axx" };
            lineModule.type = LineModuleType.BLM;
            Assert.Equal("6SL3130-1TE24-0Axx", lineModule.orderNo);
            Assert.Equal("40kW BLM (6SL3130-1TE24-0Axx)", lineModule.description);
            lineModule.type = LineModuleType.ALM;
            Assert.Equal("6SL3130-7TE24-0Axx", lineModule.orderNo);
            // An empty order number is expected to fall back to SLM and the invalid-part
            // description.
            lineModule.orderNo = "";
            Assert.Equal(LineModuleType.SLM, lineModule.type);
            Assert.Equal("invalid part number", lineModule.description);
        }

        [Fact]
        public void MotorModulesDecodeTheirCurrentRating()
        {
            // A default SingleMotorModule carries a placeholder order number, so its description
            // has no current prefix.
            Assert.Equal("Single Motor Module (6SL3x2x-1xxxx-xxxx)", new SingleMotorModule().description);
            Assert.Equal("5A Single Motor Module (6SL3120-1TE15-0Axx)", new SingleMotorModule { orderNo = "6SL3120-1TE15-0Axx" }.description);
            Assert.Equal("9A/9A Double Motor Module (6SL3120-2TE21-0Axx)", new DoubleMotorModule { orderNo = "6SL3120-2TE21-0Axx" }.description);
            Assert.Equal("invalid part number", new SingleMotorModule { orderNo = "6SL3120-1TE99-0Axx" }.description);
        }

        [Fact]
        public void MotorModuleTypeRewritesCharacter8()
        {
            var motorModule = new SingleMotorModule { orderNo = "6SL3120-1TE13-0Axx" };
            // Switching to Double keeps the current digits, so the 3A rating appears for both
            // motors.
            motorModule.type = MotorModuleType.Double;
            Assert.Equal("6SL3120-2TE13-0Axx", motorModule.orderNo);
            Assert.Equal("3A/3A Double Motor Module (6SL3120-2TE13-0Axx)", motorModule.description);
        }

        [Fact]
        public void ProjectFileExtensionAndPathFollowTheTiaVersion()
        {
            var project = new Project { path = "/projects", name = "Line1" };
            // V14SP1 still maps to .ap14, so the service pack does not change the extension here.
            Assert.Equal(".ap14", project.GetFiletypeExtenstion(Versions.V14SP1));
            Assert.Equal(".ap15", project.GetFiletypeExtenstion(Versions.V15));
            // The expected value goes through Path.GetFullPath, so the assertion compares against
            // the rooted form for the running platform.
            Assert.Equal(System.IO.Path.GetFullPath("/projects\\Line1\\Line1.ap15"), project.GetFullPath(Versions.V15));
        }
    }
}
