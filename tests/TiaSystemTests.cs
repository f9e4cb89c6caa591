/*
 * Runs TiaSystem's build steps end to end inside a TiaProject, which opens a portal and a fresh
 * project in a folder of its own for each test, then checks both the object model and the text
 * that saving writes. Each build test first queues drives or S120 systems, then calls the create,
 * network and configure steps in build order, and saves only at the end. Block pulls one block's
 * source out of that saved text, keeping only its lines indented by eight spaces, so the expected
 * block lines carry that prefix. The remaining tests cover the project life cycle, the messages
 * for missing inputs, assembly resolution and library access.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Siemens.Engineering.SW.TechnologicalObjects.Motion;
using tiaOpennessLib.Types;
using tiaOpennessLib.Types.S120System;
using Xunit;
using static tiaOpennessLib.Enum.Axis;
using static tiaOpennessLib.Enum.TIA;
using static tiaOpennessLib.Tests.TiaProject;

namespace tiaOpennessLib.Tests
{
    public class TiaSystemTests
    {
        /// <summary>
        /// Runs once with the demo-rig mapping and once without; only the last three assertions
        /// depend on the flag.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TechnologyObjectBuildMakesDevicesObjectsAndBlocks(bool includeDemoRigHmiMappingFunction)
        {
            using (var tia = new TiaProject())
            {
                var system = tia.system;
                // Drive 1 is a positioning axis with an absolute encoder, Drive 2 a speed axis and
                // Drive 3 a synchronous axis; the fourth, named Virtual 1, is virtual and later
                // gets a technology object but no device.
                tia.AddDrive(d => { d.axisType = AxisType.Position; d.encoderType = EncoderType.Absolute; });
                tia.AddDrive(d => d.axisType = AxisType.Speed);
                tia.AddDrive(d => d.axisType = AxisType.Synchronous);
                tia.AddDrive(d => { d.name = "Virtual 1"; d.virtualAxis = true; });

                system.CreatePLC();
                system.CreateV90Systems();
                // Passing true as the second argument is what brings PnSendClock into the saved
                // text; the networking test passes false and finds none.
                system.NetworkPlc(false, true);
                system.NetworkPlcAndV90s();
                system.CreateV90TechnologyObjects(Versions.V15);
                system.ConfigureV90TechnologyObjects();
                // Both the object step and the block step take V15, which is why every technology
                // object is saved as V4.0 and the speed axis block names library version 4.0.
                system.CreateV90TechnologyObjectFunctionBlocks(Versions.V15, includeDemoRigHmiMappingFunction);
                var saved = tia.Save();

                // The virtual axis makes no device, so four drives give three drive devices after
                // the PLC.
                Assert.Equal(new[] { "PLC", "Drive_1", "Drive_2", "Drive_3" }, system.project.obj.Devices.Select(x => x.Name));
                Assert.Contains("PnSendClock=4000000", saved);

                var objects = system.plc.plcSoftware.TechnologicalObjectGroup.TechnologicalObjects.ToList();
                // Each technology object name puts TO_ before the drive name, keeping the space in
                // Virtual 1, and the axis type picks the object type, with the virtual axis made a
                // positioning axis.
                Assert.Equal(new[] { "TO_Drive_1 TO_PositioningAxis", "TO_Drive_2 TO_SpeedAxis", "TO_Drive_3 TO_SynchronousAxis", "TO_Virtual 1 TO_PositioningAxis" },
                    objects.Select(x => x.Name + " " + x.OfSystemLibElement));
                Assert.Equal(4, Regex.Matches(saved, "TechnologicalObject \"[^\"]+\" TO_\\w+ V4\\.0\n").Count);
                // Parameters.Find adds any parameter it lacks with a null Value, so these checks
                // pass only if configuration set each value; telegram 105 belongs to the
                // positioning axis and telegram 2 to the speed axis.
                Assert.Equal(105, objects[0].Parameters.Find("_Actor.Interface.Telegram").Value);
                Assert.Equal(2, objects[0].Parameters.Find("Sensor[1].Type").Value);
                Assert.Equal(2, objects[1].Parameters.Find("_Actor.Interface.Telegram").Value);
                // The synchronous axis gets telegram 105 on its sensor interface and sensor type
                // 0, against type 2 for the positioning axis with the absolute encoder.
                Assert.Equal(105, objects[2].Parameters.Find("_Sensor[1].Interface.Telegram").Value);
                Assert.Equal(0, objects[2].Parameters.Find("Sensor[1].Type").Value);
                Assert.Equal(1, objects[3].Parameters.Find("VirtualAxis.Mode").Value);
                // An actor path runs device, item, Drive object, Telegram, and three of the four
                // objects are connected because the virtual axis has no hardware to reach.
                Assert.Contains("Actor -> \"Drive_2/Drive_2/Drive object/Telegram\"", saved);
                Assert.Equal(3, objects.Count(x => x.GetService<AxisHardwareConnectionProvider>().ActorInterface.IsConnected));
                // The synchronous axis couples its set point to both positioning axes, the real
                // and the virtual one, in creation order.
                Assert.Equal(new[] { "TO_Drive_1", "TO_Virtual 1" }, objects[2].GetService<SynchronousAxisMasterValues>().SetPointCoupling.Select(x => x.Name));

                Assert.Contains("END_TYPE", Block(saved, "udtAxis_TO"));
                Assert.Contains("{LibVersion := '4.0'} : MC_POWER;", Block(saved, "fbSpeedAxis_TO"));
                Assert.DoesNotContain("X.X", saved);
                // Each instance db uses its axis type's function block, the virtual axis taking
                // the positioning one, and db names replace the space in Virtual 1 with an
                // underscore.
                Assert.Contains("\"fbPositioningAxis_TO\"", Block(saved, "dbDrive_1"));
                Assert.Contains("\"fbSpeedAxis_TO\"", Block(saved, "dbDrive_2"));
                Assert.Contains("\"fbSynchronousAxis_TO\"", Block(saved, "dbDrive_3"));
                Assert.Contains("\"fbPositioningAxis_TO\"", Block(saved, "dbVirtual_1"));
                // Each call line is the eight spaces Block keeps plus the source's own tab; the
                // synchronous axis passes the first positioning axis as master and itself as
                // slave, while the other axes pass their own technology object, the virtual one
                // with its space intact.
                Assert.Contains("BEGIN\n" +
                    "        \t\"dbDrive_1\"(\"TO_Drive_1\");\n" +
                    "        \t\"dbDrive_2\"(\"TO_Drive_2\");\n" +
                    "        \t\"dbDrive_3\"(Master:=\"TO_Drive_1\", Slave:=\"TO_Drive_3\");\n" +
                    "        \t\"dbVirtual_1\"(\"TO_Virtual 1\");\n", Block(saved, "fcAxisControl"));
                Assert.Contains("ORGANIZATION_BLOCK \"Main\"", Block(saved, "Main"));
                Assert.Contains("\t\"fcAxisControl\"();", Block(saved, "Main"));
                // The demo-rig call in Main, dbDemoRigMapping and the fcDemoRigMapping source
                // appear only when the flag is set; Block gives an empty string for a missing
                // block, so without the flag the header check finds nothing.
                Assert.Equal(includeDemoRigHmiMappingFunction, Block(saved, "Main").Contains("\t\"fcDemoRigMapping\"();"));
                Assert.Equal(includeDemoRigHmiMappingFunction, system.plc.plcSoftware.BlockGroup.Blocks.Find("dbDemoRigMapping") != null);
                Assert.Equal(includeDemoRigHmiMappingFunction, Block(saved, "fcDemoRigMapping").Contains("FUNCTION \"fcDemoRigMapping\""));
            }
        }

        [Fact]
        public void FunctionBlockBuildControlsGsdDrivesThroughTheDriveLibrary()
        {
            using (var tia = new TiaProject())
            {
                var system = tia.system;
                tia.AddDrive(d => { d.isGsd = true; d.axisType = AxisType.Position; });
                tia.AddDrive(d => { d.isGsd = true; d.axisType = AxisType.Speed; });
                tia.AddDrive(d => { d.isGsd = true; d.axisType = AxisType.Position; });

                system.CreatePLC();
                system.CreateV90Systems();
                system.NetworkPlc(false, false);
                system.NetworkPlcAndV90s();
                // ConfigureV90Gsds runs twice, and the Single below shows the second pass leaves
                // each drive with one telegram submodule rather than adding another.
                system.ConfigureV90Gsds();
                system.ConfigureV90Gsds();
                system.AddAndConfigureV90DriveLibFunctionBlocks();
                var saved = tia.Save();

                // These devices are named Drive 1 to Drive 3 with a space, while the drive item
                // looked up inside each is still Drive_1.
                Assert.Equal(new[] { "PLC", "Drive 1", "Drive 2", "Drive 3" }, system.project.obj.Devices.Select(x => x.Name));
                // Positioning drives get telegram 111 and the speed drive telegram 1, read from
                // the only submodule under each drive's Drive_1 item.
                Assert.Equal(new[] { "IDS_TEL111", "IDS_TEL1", "IDS_TEL111" },
                    system.v90.Select(x => x.GetDeviceItemFromDeviceItem(x.GetDeviceItem(x.name), "Drive_1").DeviceItems.Single().Name));
                // The speed drive's telegram item is saved with its full GSD identifier.
                Assert.Contains("Item \"IDS_TEL1\" GSD:GSDML-V2.32-SIEMENS-SINAMICS_V90-20160711.XML/SM/IDS_TEL1 @2", saved);

                var blocks = system.plc.plcSoftware.BlockGroup.Blocks;
                // Library blocks come once per axis type in use, so SINA_POS appears once for two
                // positioning drives; Main comes last because generating blocks from a source
                // deletes a same-named block and appends the new one.
                Assert.Equal(new[] { "SINA_POS", "SINA_SPEED", "fbPositioningAxis", "fbSpeedAxis", "dbDrive_1", "dbDrive_2", "dbDrive_3", "fcAxisControl", "Main" }, blocks.Select(x => x.Name));
                Assert.Contains("\"fbSpeedAxis\"", Block(saved, "dbDrive_2"));
                // GSD drives are called with a name joining device, drive item and telegram
                // submodule with ~, unlike the technology object names the other build passes.
                Assert.Contains("BEGIN\n" +
                    "        \t\"dbDrive_1\"(\"Drive_1~Drive_1~SIEMENS_telegram_111__PZD-1,,,\");\n" +
                    "        \t\"dbDrive_2\"(\"Drive_2~Drive_1~Standard_telegram_1__PZD-2_2\");\n" +
                    "        \t\"dbDrive_3\"(\"Drive_3~Drive_1~SIEMENS_telegram_111__PZD-1,,,\");\n", Block(saved, "fcAxisControl"));
                Assert.Contains("\t\"fcAxisControl\"();", Block(saved, "Main"));
            }
        }

        [Fact]
        public void DriveLibraryBlocksNeedAGsdFirstDrive()
        {
            using (var tia = new TiaProject())
            {
                // The first drive is not GSD and the second is, and the call fails with the non
                // GSD message.
                tia.AddDrive(d => d.axisType = AxisType.Position);
                tia.AddDrive(d => d.isGsd = true);
                tia.system.CreatePLC();
                var e = Assert.Throws<Exception>(() => tia.system.AddAndConfigureV90DriveLibFunctionBlocks());
                Assert.Equal("Error creating DriveLib function blocks for non GSD drive object", e.Message);
            }
        }

        [Fact]
        public void NetworkingAddressesNodesAndChainsDrivesUpToTheFirstVirtualAxis()
        {
            using (var tia = new TiaProject())
            {
                var system = tia.system;
                tia.AddDrive(d => { });
                tia.AddDrive(d => { });
                tia.AddDrive(d => d.virtualAxis = true);
                tia.AddDrive(d => { });
                system.plc.subnetMask = "255.255.0.0";

                system.CreatePLC();
                system.CreateV90Systems();
                system.NetworkPlc(false, false);
                system.NetworkPlcAndV90s();
                system.ConnectPlcAndV90sInTopologyView(false);
                var saved = tia.Save();

                // Networking every node makes exactly one subnet, and with false as the second
                // argument no send clock is saved.
                Assert.Single(system.project.obj.Subnets);
                Assert.DoesNotContain("PnSendClock", saved);
                // The PLC node keeps the mask that was set, while the drive node below is saved
                // with no mask.
                Assert.Contains("Node Address=192.168.25.200 PnDeviceNameAutoGeneration=False PnDeviceName=plc PnDeviceNameSetDirectly=False SubnetMask=255.255.0.0 Subnet=\"PN/IE_1\"", saved);
                // The fourth drive's address ends in 204, following its number, not its place
                // among the three real drives.
                Assert.Contains("Node Address=192.168.25.204 PnDeviceNameAutoGeneration=False PnDeviceName=drive_4 Subnet=\"PN/IE_1\"", saved);
                // The virtual axis is left out of the IO system and the real drives join in order.
                Assert.Contains("IoController IoSystem=\"PROFINET_IO_System\"\n" +
                    "          IoDevice \"Drive_1/Drive_1/PROFINET interface\"\n" +
                    "          IoDevice \"Drive_2/Drive_2/PROFINET interface\"\n" +
                    "          IoDevice \"Drive_4/Drive_4/PROFINET interface\"\n", saved);
                Assert.Contains("Subnet \"PN/IE_1\" System:Subnet.Ethernet\n  Node \"PLC/PLC/PROFINET interface_1\"\n  Node \"Drive_1/Drive_1/PROFINET interface\"\n", saved);
                Assert.Contains("Port \"Port_1\" -> \"Drive_1/Drive_1/PROFINET interface/Port_2\"", saved);
                Assert.Contains("Port \"Port_2\" -> \"Drive_1/Drive_1/PROFINET interface/Port_1\"", saved);
                // The port chain ends at the virtual axis: nothing links to Drive_2's Port_1 or to
                // any port of Drive_4.
                Assert.DoesNotContain("Drive_2/Drive_2/PROFINET interface/Port_1", saved);
                Assert.DoesNotContain("Drive_4/Drive_4/PROFINET interface/Port", saved);
            }
        }

        [Fact]
        public void S120SystemsArePluggedNetworkedIsochronouslyAndChained()
        {
            using (var tia = new TiaProject())
            {
                var system = tia.system;
                // The first system has a line module, one single and one double motor module; the
                // second has N/A as its line module order number and one single motor module.
                var first = new S120DriveSystem(1);
                first.lineModule.orderNo = "6SL3130-6TE21-6Axx";
                first.AddSingleMotorModule(1, 1);
                first.AddDoubleMotorModule(2, 1);
                first.singleMotorModules[0].motorOrderNo = "1FK7022-5AK71-1LG0";
                var second = new S120DriveSystem(2);
                second.controlUnit.ipAddress = "192.168.25.202";
                second.lineModule.orderNo = "N/A";
                second.AddSingleMotorModule(1, 1);
                system.s120.Add(first);
                system.s120.Add(second);

                system.CreatePLC();
                system.CreateS120Systems();
                system.NetworkPlc(false, false);
                system.NetworkPlcAndS120s();
                system.ConnectPlcAndS120sInTopologyView(false);
                var saved = tia.Save();

                // Plugging adds a Motor Module_n and a Drive axis_n for each module, two axes for
                // the double module, and no Line Module where the order number is N/A.
                Assert.Equal(new[] { "Drive_1", "Line Module", "Motor Module_1", "Drive axis_1", "Motor Module_2", "Drive axis_2", "Drive axis_3" }, first.controlUnit.device.DeviceItems.Select(x => x.Name));
                Assert.Equal(new[] { "Drive_2", "Motor Module_1", "Drive axis_1" }, second.controlUnit.device.DeviceItems.Select(x => x.Name));
                Assert.Equal("Motor", first.doubleMotorModules[0].motor2.Name);
                // The motor order number set on the first single module is saved under Drive
                // axis_1.
                Assert.Contains("  Item \"Drive axis_1\" \n    Item \"Motor\" OrderNumber:1FK7022-5AK71-1LG0\n", saved);
                // The second control unit's interface is isochronous, keeps the address set on it
                // and is connected to the PROFINET IO system.
                Assert.Contains("Interface IsochronousMode=True\n        Node Address=192.168.25.202 PnDeviceNameAutoGeneration=False PnDeviceName=drive_2 Subnet=\"PN/IE_1\"\n        IoConnector IoSystem=\"PROFINET_IO_System\"\n", saved);
                // Both ports of Drive_1 appear as link targets in the saved topology.
                Assert.Contains("Port \"Port_1\" -> \"Drive_1/Drive_1/PROFINET interface/Port_1\"", saved);
                Assert.Contains("Port \"Port_1\" -> \"Drive_1/Drive_1/PROFINET interface/Port_2\"", saved);
            }
        }

        [Fact]
        public void ProjectIsCreatedFoundSavedClosedAndOpened()
        {
            using (var tia = new TiaProject())
            {
                var project = tia.system.project;
                // TiaProject's constructor already created Line1 in the test folder with the V15
                // extension ap15.
                Assert.True(File.Exists(Path.Combine(tia.folder, "Line1", "Line1.ap15")));
                Assert.True(project.CheckIfProjectExists());
                Assert.True(project.SaveProject());
                Assert.True(project.CloseProject());
                // Once the project is closed, saving fails with the save error prefix.
                Assert.StartsWith("Error while saving project: ", Assert.Throws<Exception>(() => project.SaveProject()).Message);

                // With obj cleared, OpenProject reopens Line1 from fullPath, after which creating
                // it again fails.
                project.obj = null;
                tia.system.OpenProject();
                Assert.NotNull(project.obj);
                Assert.StartsWith("Error while creating project: ", Assert.Throws<Exception>(() => tia.system.CreateNewProject()).Message);

                // A path with no project file makes the existence check false and opening fail.
                project.fullPath = Path.Combine(tia.folder, "Line2", "Line2.ap15");
                Assert.False(project.CheckIfProjectExists());
                Assert.StartsWith("Error while opening project: ", Assert.Throws<Exception>(() => tia.system.OpenProject()).Message);
            }
        }

        [Fact]
        public void MissingPortalPathOrNameStopsTheProject()
        {
            // With no portal each call reports its first missing input, and device creation checks
            // the project before the device.
            var system = new TiaSystem();
            Assert.Equal("Error while creating project: TIA Portal object is null.", Assert.Throws<Exception>(() => system.CreateNewProject()).Message);
            Assert.Equal("Error while opening project: TIA Portal object is null.", Assert.Throws<Exception>(() => system.OpenProject()).Message);
            Assert.Equal("Error while saving project: TIA Portal project object is null.", Assert.Throws<Exception>(() => system.project.SaveProject()).Message);
            Assert.Equal("Error while closing project: TIA Portal project object is null.", Assert.Throws<Exception>(() => system.project.CloseProject()).Message);
            Assert.Equal("Error while checking if project exists: Project path is null or empty.", Assert.Throws<Exception>(() => system.project.CheckIfProjectExists()).Message);
            Assert.Equal("Error while creating new device: project is null or empty.", Assert.Throws<Exception>(() => system.project.CreateNewDevice(system.plc)).Message);

            system.CreateTiaPortalInstance();
            // Once a portal exists the missing path is reported, and after a path is set the
            // missing name is.
            Assert.Equal("Error while creating project: Project path is null or empty.", Assert.Throws<Exception>(() => system.CreateNewProject()).Message);
            Assert.Equal("Error while opening project: Project path is null or empty.", Assert.Throws<Exception>(() => system.OpenProject()).Message);
            system.project.path = Path.GetTempPath();
            Assert.Equal("Error while creating project: Project name is null or empty.", Assert.Throws<Exception>(() => system.CreateNewProject()).Message);
            system.DisposeTIAPortalInstance();
        }

        [Fact]
        public void DevicesAreCreatedFromTheirCompositionOrReported()
        {
            using (var tia = new TiaProject())
            {
                var system = tia.system;
                // A GSD order number with a null version is used as the whole type identifier,
                // with no version appended.
                var gsd = tia.AddDrive(d => { d.orderNo = "GSD:GSDML-V2.32-SIEMENS-SINAMICS_V90-20160711.XML/DAP/IDD_V90PN-V4.7"; d.version = null; });
                system.project.CreateNewDevice(system.plc);
                system.project.CreateNewDevice(gsd);
                // A control unit built with only a name gets, from its defaults, the order number
                // and firmware saved with the S120 suffix below.
                system.project.CreateNewDevice(new ControlUnit { name = "Drive_5" });
                var saved = tia.Save();

                // Catalogue devices are saved as OrderNumber:order/version, and each device holds
                // an item of its own name.
                Assert.Contains("Device \"PLC\" OrderNumber:6ES7 516-3AN01-0AB0/V2.5\n  Item \"PLC\"", saved);
                Assert.Contains("Device \"Drive_1\" GSD:GSDML-V2.32-SIEMENS-SINAMICS_V90-20160711.XML/DAP/IDD_V90PN-V4.7\n  Item \"Drive_1\"", saved);
                Assert.Contains("Device \"Drive_5\" OrderNumber:6SL3040-1MA01-0Axx/V5.1.1/S120\n  Item \"Drive_5\"", saved);

                var unknown = new DriveObject(9, system.plc.ipAddress) { orderNo = "6SL3 999-0XX00-0XX0" };
                // An order number the catalogue lacks fails with the type identifier, then the
                // device name twice, in brackets.
                Assert.StartsWith("Error while creating new device [OrderNumber:6SL3 999-0XX00-0XX0/V1.3, Drive_9, Drive_9]: ", Assert.Throws<Exception>(() => system.project.CreateNewDevice(unknown)).Message);
                unknown.orderNo = "";
                Assert.Equal("Error while creating new device: order number is null or empty.", Assert.Throws<Exception>(() => system.project.CreateNewDevice(unknown)).Message);
                // With the order number still empty and the name now null, the name message is the
                // one raised, so the name is checked first.
                unknown.name = null;
                Assert.Equal("Error while creating new device: name is null or empty.", Assert.Throws<Exception>(() => system.project.CreateNewDevice(unknown)).Message);
            }
        }

        [Fact]
        public void AssemblyResolveFindsNothingWithoutTiaPortalInstalled()
        {
            // Registers the V15 resolver; without TIA Portal installed the Hmi assembly is still
            // not found, by full name or by short name.
            tiaOpenness.AssemblyResolve(Versions.V15);
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("Siemens.Engineering.Hmi, Version=15.0.0.0, Culture=neutral, PublicKeyToken=d29ec89bac048f84"));
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("Siemens.Engineering.Hmi"));
        }

        [Fact]
        public void LibrariesOpenByFileOrNameAndBlockFoldersAreMade()
        {
            using (var tia = new TiaProject())
            {
                var system = tia.system;
                var libraryPath = Path.Combine(tia.folder, "Axes.al15");
                // An empty file is enough to open, and the library takes its name from the file
                // name without the extension.
                File.WriteAllText(libraryPath, "");
                Assert.Equal("Axes", system.OpenUserGlobalLibrary(libraryPath).Name);
                var missing = Path.Combine(tia.folder, "Missing.al15");
                // A missing library file fails with its path inside the message.
                Assert.StartsWith("Error opening library (" + missing + "): ", Assert.Throws<Exception>(() => system.OpenUserGlobalLibrary(missing)).Message);

                // The system library holds SINA_POS in its 03_SINAMICS master copy folder.
                Assert.NotNull(system.OpenSystemLibrary("Drive_Lib_S7_1200_1500").MasterCopyFolder.Folders.Find("03_SINAMICS").MasterCopies.Find("SINA_POS"));

                system.CreatePLC();
                // A second block group of the same name fails with the folder group error prefix.
                system.plc.CreateBlockGroup("Axes");
                Assert.NotNull(system.plc.plcSoftware.BlockGroup.Groups.Find("Axes"));
                Assert.StartsWith("Error creating plc folder group: ", Assert.Throws<Exception>(() => system.plc.CreateBlockGroup("Axes")).Message);
            }
        }
    }
}
