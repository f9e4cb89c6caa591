/*
 * Holds one TIA Portal session together with the project, PLC, S120 drive systems and V90 drives
 * to build into it, and runs each build step as its own method. Calls must follow the build order:
 * create the portal instance, create or open a project, create the PLC and the drives, network
 * them, add technology objects or drive library blocks, and dispose the instance. The subnet and
 * the PROFINET IO system are shared by the networking methods: whichever runs first creates them
 * and the others reuse them. Creating, opening and disposing rethrow any failure as a plain
 * Exception with a prefixed message.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.Library;
using static tiaOpennessLib.Enum.TIA;
using static tiaOpennessLib.Enum.Axis;
using static tiaOpennessLib.Enum.S120;
using tiaOpennessLib.Types.S120System;

namespace tiaOpennessLib.Types
{
	public class TiaSystem
	{
		/// <summary>
		/// Both fields start null. NetworkPlc creates them, or the S120 and V90 networking methods
		/// create them on first need; the subnet is always named "PN/IE_1".
		/// </summary>
		private Subnet subnet;
		private IoSystem ioSystem;

		public TiaPortal tiaPortal { get; set; }

		public Project project { get; set; } = new Project();

		public PLC plc { get; set; } = new PLC();

		public IList<S120DriveSystem> s120 { get; set; } = new List<S120DriveSystem>();

		public IList<DriveObject> v90 { get; set; } = new List<DriveObject>();

		/// <summary>
		/// Returns true or throws; it never returns false. withUI chooses whether the TIA Portal
		/// window is shown.
		/// </summary>
		public bool CreateTiaPortalInstance(bool withUI = false)
		{
			try
			{
				tiaPortal = withUI
					? new TiaPortal(TiaPortalMode.WithUserInterface)
					: new TiaPortal(TiaPortalMode.WithoutUserInterface);
				return true;
			}
			catch (Exception ex)
			{
				throw new Exception("Error creating TIA Portal instance: " + ex.Message);
			}
		}

		/// <summary>
		/// Returns true or throws; any failure from Dispose is rethrown with its message prefixed.
		/// </summary>
		public bool DisposeTIAPortalInstance()
		{
			try
			{
				tiaPortal.Dispose();
				return true;
			}
			catch (Exception ex)
			{
				throw new Exception("Error while disposing of TIA Portal instance: " + ex.Message);
			}
		}

		/// <summary>
		/// Needs a portal instance and a non-empty project.fullPath. It opens that file and stores
		/// the resulting project in project.obj.
		/// </summary>
		public void OpenProject()
		{
			if (tiaPortal == null)
				throw new Exception("Error while opening project: TIA Portal object is null.");
			if (string.IsNullOrEmpty(project.fullPath))
				throw new Exception("Error while opening project: Project path is null or empty.");

			try
			{
				project.obj = tiaPortal.Projects.Open(new FileInfo(project.fullPath));
			}
			catch (Exception ex)
			{
				throw new Exception("Error while opening project: " + ex.Message + ".");
			}
		}

		/// <summary>
		/// Uses a directory (project.path) and a name (project.name), not a full file path, and
		/// stores the new project in project.obj.
		/// </summary>
		public void CreateNewProject()
		{
			if (tiaPortal == null)
				throw new Exception("Error while creating project: TIA Portal object is null.");
			if (string.IsNullOrEmpty(project.path))
				throw new Exception("Error while creating project: Project path is null or empty.");
			if (string.IsNullOrEmpty(project.name))
				throw new Exception("Error while creating project: Project name is null or empty.");

			try
			{
				var projectDirectory = new DirectoryInfo(project.path);
				project.obj = tiaPortal.Projects.Create(projectDirectory, project.name);
			}
			catch (Exception ex)
			{
				throw new Exception("Error while creating project: " + ex.Message + ".");
			}
		}

		/// <summary>
		/// Tries a read-only open first; on any failure it retries with OpenWithUpgrade. Only a
		/// failure of that second attempt is reported, and its message includes the library path.
		/// </summary>
		public UserGlobalLibrary OpenUserGlobalLibrary(string pathToLibrary)
		{
			try
			{
				return tiaPortal.GlobalLibraries.Open(new FileInfo(pathToLibrary), OpenMode.ReadOnly);
			}
			catch (Exception)
			{
				try
				{
					return tiaPortal.GlobalLibraries.OpenWithUpgrade(new FileInfo(pathToLibrary));
				}
				catch (Exception ex)
				{
					throw new Exception("Error opening library (" + pathToLibrary + "): " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Finds an installed global library by its exact name and opens it from that library's
		/// info.
		/// </summary>
		public GlobalLibrary OpenSystemLibrary(string libraryName)
		{
			var libraryInfo = tiaPortal.GlobalLibraries.GetGlobalLibraryInfos().FirstOrDefault(lib => lib.Name == libraryName);
			return tiaPortal.GlobalLibraries.Open(libraryInfo);
		}

		/// <summary>
		/// The PLC device is created in the project before SetPlcSoftware runs for it.
		/// </summary>
		public void CreatePLC(bool showTiaPortalUiDuringBuild = false)
		{
			if (showTiaPortalUiDuringBuild)
				project.ShowNetworkview();

			project.CreateNewDevice(plc);
			plc.SetPlcSoftware();
		}

		/// <summary>
		/// Virtual axes get no hardware. GSD drives go through CreateNewDeviceGsd, and all other
		/// drives through CreateNewDevice.
		/// </summary>
		public void CreateV90Systems(bool showTiaPortalUiDuringBuild = false)
		{
			if (showTiaPortalUiDuringBuild)
				project.ShowNetworkview();

			foreach (var drive in v90)
			{
				if (drive.virtualAxis)
					continue;

				if (drive.isGsd)
					project.CreateNewDeviceGsd(drive);
				else
					project.CreateNewDevice(drive);
			}
		}

		/// <summary>
		/// Creates one technology object per drive, including virtual axes, passing the drive name.
		/// The motion control version is chosen from the TIA Portal version and the PLC firmware
		/// version.
		/// </summary>
		public void CreateV90TechnologyObjects(Versions tiaPortalVersion)
		{
			var technologyObjectType = string.Empty;

			foreach (var drive in v90)
			{
				switch (drive.axisType)
				{
					case AxisType.Position:
						technologyObjectType = "TO_PositioningAxis";
						break;
					case AxisType.Speed:
						technologyObjectType = "TO_SpeedAxis";
						break;
					case AxisType.Synchronous:
						technologyObjectType = "TO_SynchronousAxis";
						break;
				}

				plc.CreateTechnologyObject(drive.name, technologyObjectType, SelectionData.TechnologyObject.GetMotionControlVersionBasedOnPlcFirmwareVersion(tiaPortalVersion, plc.version));
			}
		}

		public void ConfigureV90TechnologyObjects()
		{
			var technologyObjects = plc.plcSoftware.TechnologicalObjectGroup.TechnologicalObjects;

			foreach (var techObject in technologyObjects)
			{
				// Assumes every object name starts with a three-character prefix such as "TO_"; an
				// object that matches no drive is left as it is.
				var drive = v90.FirstOrDefault(x => x.name == techObject.Name.Substring(3));
				if (drive == null)
					continue;

				plc.SetTechnologyObjectParameters(techObject, drive);

				// A virtual axis has no drive telegram, so VirtualAxis.Mode is set to 1 instead of
				// linking a telegram.
				if (drive.virtualAxis)
				{
					techObject.Parameters.Find("VirtualAxis.Mode").Value = 1;
				}
				else
				{
					var telegram = drive.GetTelegramObject();
					plc.ConnectTechnologyObjectToDriveTelegram(techObject, telegram);
				}

				// Each positioning axis found in the group is set in turn as master of the
				// synchronous axis.
				if (techObject.OfSystemLibElement == "TO_SynchronousAxis")
				{
					foreach (var masterObject in technologyObjects)
					{
						if (masterObject.OfSystemLibElement == "TO_PositioningAxis")
							plc.SetSynchronousAxisMasterAxis(techObject, masterObject, false);
					}
				}
			}
		}

		/// <summary>
		/// Builds the PLC program for control through technology objects. It creates the axis UDT,
		/// one function block per axis type present, and one instance data block per drive. It then
		/// creates fcAxisControl with one call per drive, and a new Main block that calls it. All
		/// source files are read from Data\ext under the current working directory.
		/// </summary>
		public void CreateV90TechnologyObjectFunctionBlocks(Versions tiaPortalVersion, bool includeDemoRigHmiMappingFunction)
		{
			var extPath = Environment.CurrentDirectory + "\\Data\\ext\\";
			var motionControlVersion = SelectionData.TechnologyObject.GetMotionControlVersionBasedOnPlcFirmwareVersion(tiaPortalVersion, plc.version);

			plc.CreateBlockFromExternalSource(extPath + "UDT\\udtAxis_TO.udt");

			if (v90.Any(x => x.axisType == AxisType.Position))
				plc.CreateTechnologyObjectFunctionBlockFromSource(extPath + "FB\\fbPositioningAxis_TO.scl", motionControlVersion);
			if (v90.Any(x => x.axisType == AxisType.Speed))
				plc.CreateTechnologyObjectFunctionBlockFromSource(extPath + "FB\\fbSpeedAxis_TO.scl", motionControlVersion);
			if (v90.Any(x => x.axisType == AxisType.Synchronous))
				plc.CreateTechnologyObjectFunctionBlockFromSource(extPath + "FB\\fbSynchronousAxis_TO.scl", motionControlVersion);

			foreach (var drive in v90)
			{
				switch (drive.axisType)
				{
					case AxisType.Position:
						plc.CreateAxisDataBlockFromSource(drive.name, "fbPositioningAxis_TO");
						break;
					case AxisType.Speed:
						plc.CreateAxisDataBlockFromSource(drive.name, "fbSpeedAxis_TO");
						break;
					case AxisType.Synchronous:
						plc.CreateAxisDataBlockFromSource(drive.name, "fbSynchronousAxis_TO");
						break;
				}
			}

			// Example: a positioning drive named "Axis 1" adds the line \t"dbAxis_1"("TO_Axis 1");
			// — the data block name replaces spaces with underscores, while the technology object
			// name keeps them.
			var axisCalls = string.Empty;

			foreach (var drive in v90)
			{
				switch (drive.axisType)
				{
					case AxisType.Position:
					case AxisType.Speed:
						axisCalls += "\t\"db" + drive.name.Replace(" ", "_") + "\"(\"TO_" + drive.name + "\");\n";
						break;
					case AxisType.Synchronous:
						// A synchronous axis uses the first positioning axis as master; with none,
						// it has nothing to follow and is not called.
						var master = v90.FirstOrDefault(x => x.axisType == AxisType.Position);
						if (master != null)
							axisCalls += "\t\"db" + drive.name.Replace(" ", "_") + "\"(Master:=\"TO_" + master.name + "\", Slave:=\"TO_" + drive.name + "\");\n";
						break;
				}
			}

			// The collected calls are passed in together with the fcAxisControl source file.
			plc.CreateNewBlockFromExternalSourceAndEdit(Environment.CurrentDirectory + "\\Data\\ext\\FC\\fcAxisControl.scl", axisCalls);

			if (includeDemoRigHmiMappingFunction)
			{
				plc.CreateNewBlockFromExternalSource(Environment.CurrentDirectory + "\\Data\\ext\\DB\\dbDemoRigMapping.db");
				plc.CreateNewBlockFromExternalSource(Environment.CurrentDirectory + "\\Data\\ext\\FC\\fcDemoRigMapping.scl");
			}

			// The existing Main block is deleted so that it can be recreated from Main.scl with
			// the new calls. Find needs a block named Main to exist at this point.
			plc.plcSoftware.BlockGroup.Blocks.Find("Main").Delete();

			// The call to fcDemoRigMapping is added only when its blocks were created above.
			var mainCalls = includeDemoRigHmiMappingFunction
				? "\t\"fcAxisControl\"();\n\t\"fcDemoRigMapping\"();\n\t"
				: "\t\"fcAxisControl\"();\n\t";

			plc.CreateNewBlockFromExternalSourceAndEdit(Environment.CurrentDirectory + "\\Data\\ext\\Main.scl", mainCalls);
		}

		/// <summary>
		/// For each drive system the order is: control unit, then line module, then motor modules.
		/// A double motor module serves two axes, so it is created only for the axis numbered 1 on
		/// it, and the second axis shares that module.
		/// </summary>
		public void CreateS120Systems(bool showTiaPortalUiDuringBuild = false)
		{
			foreach (var driveSystem in s120)
			{
				project.CreateNewDevice(driveSystem.controlUnit);

				if (showTiaPortalUiDuringBuild)
					driveSystem.controlUnit.ShowDeviceView();

				driveSystem.CreateLineModule();

				foreach (Axis axis in driveSystem.axes)
				{
					switch (axis.motorModuleType)
					{
						case MotorModuleType.Single:
							driveSystem.CreateSingleMotorModule(axis.motorModuleIndex);
							break;
						case MotorModuleType.Double:
							if (axis.motorModuleAxisNo == 1)
								driveSystem.CreateDoubleMotorModule(axis.motorModuleIndex);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Handles GSD drives only. Positioning axes get telegram 111 and speed axes get telegram
		/// 1, plugged at position 2 of the Drive_1 item, and only when CanPlugNew allows it. Other
		/// axis types get nothing here.
		/// </summary>
		public void ConfigureV90Gsds()
		{
			foreach (var drive in v90)
			{
				if (!drive.isGsd)
					continue;

				var deviceItem = drive.GetDeviceItem(drive.name);
				var driveItem = drive.GetDeviceItemFromDeviceItem(deviceItem, "Drive_1");

				switch (drive.axisType)
				{
					case AxisType.Position:
						if (driveItem.CanPlugNew("GSD:GSDML-V2.32-SIEMENS-SINAMICS_V90-20160711.XML/SM/IDS_TEL111", "", 2))
							driveItem.PlugNew("GSD:GSDML-V2.32-SIEMENS-SINAMICS_V90-20160711.XML/SM/IDS_TEL111", "", 2);
						break;
					case AxisType.Speed:
						if (driveItem.CanPlugNew("GSD:GSDML-V2.32-SIEMENS-SINAMICS_V90-20160711.XML/SM/IDS_TEL1", "", 2))
							driveItem.PlugNew("GSD:GSDML-V2.32-SIEMENS-SINAMICS_V90-20160711.XML/SM/IDS_TEL1", "", 2);
						break;
				}
			}
		}

		/// <summary>
		/// The library blocks are copied before the control blocks are created from their source
		/// files.
		/// </summary>
		public void AddAndConfigureV90DriveLibFunctionBlocks()
		{
			AddV90DriveLibFunctionBlocks();
			ConfigureV90ControlFunctionBlocks();
		}

		/// <summary>
		/// Only the first drive's isGsd is checked, so the list must hold at least one drive. The
		/// two flags make sure SINA_POS and SINA_SPEED are each copied once, however many drives
		/// use them.
		/// </summary>
		private void AddV90DriveLibFunctionBlocks()
		{
			if (!v90[0].isGsd)
				throw new Exception("Error creating DriveLib function blocks for non GSD drive object");

			var driveLibrary = OpenSystemLibrary("Drive_Lib_S7_1200_1500");
			var positioningBlockAdded = false;
			var speedBlockAdded = false;

			foreach (var drive in v90)
			{
				switch (drive.axisType)
				{
					case AxisType.Position:
						if (!positioningBlockAdded)
						{
							var masterCopy = driveLibrary.MasterCopyFolder.Folders.Find("03_SINAMICS").MasterCopies.Find("SINA_POS");
							plc.plcSoftware.BlockGroup.Blocks.CreateFrom(masterCopy);
							positioningBlockAdded = true;
						}
						break;
					case AxisType.Speed:
						if (!speedBlockAdded)
						{
							var masterCopy = driveLibrary.MasterCopyFolder.Folders.Find("03_SINAMICS").MasterCopies.Find("SINA_SPEED");
							plc.plcSoftware.BlockGroup.Blocks.CreateFrom(masterCopy);
							speedBlockAdded = true;
						}
						break;
				}
			}
		}

		private void ConfigureV90ControlFunctionBlocks()
		{
			var extPath = Environment.CurrentDirectory + "\\Data\\ext\\";

			if (v90.Any(x => x.axisType == AxisType.Position))
				plc.CreateBlockFromExternalSource(extPath + "FB\\fbPositioningAxis.scl");
			if (v90.Any(x => x.axisType == AxisType.Speed))
				plc.CreateBlockFromExternalSource(extPath + "FB\\fbSpeedAxis.scl");

			foreach (var drive in v90)
			{
				switch (drive.axisType)
				{
					case AxisType.Position:
						plc.CreateAxisDataBlockFromSource(drive.name, "fbPositioningAxis");
						break;
					case AxisType.Speed:
						plc.CreateAxisDataBlockFromSource(drive.name, "fbSpeedAxis");
						break;
				}
			}

			// Example: a speed drive named "Axis 1" adds
			// \t"dbAxis_1"("Axis_1~Drive_1~Standard_telegram_1__PZD-2_2"); positioning drives use
			// the telegram 111 tag name instead.
			var axisCalls = string.Empty;

			foreach (var drive in v90)
			{
				switch (drive.axisType)
				{
					case AxisType.Position:
						axisCalls += "\t\"db" + drive.name.Replace(" ", "_") + "\"(\"" + drive.name.Replace(" ", "_") + "~Drive_1~SIEMENS_telegram_111__PZD-1,,,\");\n";
						break;
					case AxisType.Speed:
						axisCalls += "\t\"db" + drive.name.Replace(" ", "_") + "\"(\"" + drive.name.Replace(" ", "_") + "~Drive_1~Standard_telegram_1__PZD-2_2\");\n";
						break;
				}
			}

			plc.CreateNewBlockFromExternalSourceAndEdit(Environment.CurrentDirectory + "\\Data\\ext\\FC\\fcAxisControl.scl", axisCalls);
			plc.plcSoftware.BlockGroup.Blocks.Find("Main").Delete();
			plc.CreateNewBlockFromExternalSourceAndEdit(Environment.CurrentDirectory + "\\Data\\ext\\Main.scl", "\t\"fcAxisControl\"();\n\t");
		}

		/// <summary>
		/// Creates a new subnet and IO system and replaces any held in the fields; the drive
		/// networking methods that run afterwards reuse them.
		/// </summary>
		public void NetworkPlc(bool showTiaPortalUiDuringBuild, bool withIsochronousProfinet)
		{
			if (showTiaPortalUiDuringBuild)
				project.ShowNetworkview();

			plc.SetNetworkInterface("PROFINET interface_1");
			subnet = project.CreateNewEthernetSubnet("PN/IE_1");
			plc.ConnectNetworkInterfaceToSubnet(subnet, 0);
			ioSystem = plc.CreateProfinetIoSystem("PROFINET_IO_System");
			plc.SetNetworkInterfaceProperties(withIsochronousProfinet, 0);
		}

		/// <summary>
		/// Each control unit joins the shared subnet and IO system, and creates them if NetworkPlc
		/// has not run.
		/// </summary>
		public void NetworkPlcAndS120s()
		{
			foreach (var driveSystem in s120)
			{
				driveSystem.controlUnit.SetNetworkInterface("PROFINET interface");

				if (subnet == null)
					subnet = project.CreateNewEthernetSubnet("PN/IE_1");
				driveSystem.controlUnit.ConnectNetworkInterfaceToSubnet(subnet, 0);

				if (ioSystem == null)
					ioSystem = plc.CreateProfinetIoSystem("PROFINET_IO_System");
				driveSystem.controlUnit.ConnectNetworkInterfaceToIOSystem(ioSystem);

				driveSystem.controlUnit.SetNetworkInterfaceProperties(true, 0);
			}
		}

		/// <summary>
		/// Virtual axes are skipped. GSD drives expose their interface as "PN-IO" and other drives
		/// as "PROFINET interface"; each then joins the shared subnet and IO system.
		/// </summary>
		public void NetworkPlcAndV90s()
		{
			foreach (var drive in v90)
			{
				if (drive.virtualAxis)
					continue;

				drive.SetNetworkInterface(drive.isGsd ? "PN-IO" : "PROFINET interface");

				if (subnet == null)
					subnet = project.CreateNewEthernetSubnet("PN/IE_1");
				drive.ConnectNetworkInterfaceToSubnet(subnet, 0);

				if (ioSystem == null)
					ioSystem = plc.CreateProfinetIoSystem("PROFINET_IO_System");
				drive.ConnectNetworkInterfaceToIOSystem(ioSystem);

				drive.SetNetworkInterfaceProperties(0);
			}
		}

		/// <summary>
		/// Chains the control units in a line: the first one's port 0 goes to PLC port 0, and each
		/// later one's port 0 goes to the previous unit's port 1. Example with three units: CU0 p0
		/// to PLC p0, CU1 p0 to CU0 p1, CU2 p0 to CU1 p1.
		/// </summary>
		public void ConnectPlcAndS120sInTopologyView(bool showTiaPortalUiDuringBuild)
		{
			if (showTiaPortalUiDuringBuild)
				project.ShowTopologyview();

			for (int i = 0; i < s120.Count; i++)
			{
				if (i == 0)
					s120[i].controlUnit.ConnectNetworkPort(0, plc, 0);
				else
					s120[i].controlUnit.ConnectNetworkPort(0, s120[i - 1].controlUnit, 1);
			}
		}

		/// <summary>
		/// V90s chain from their port 1 to the previous drive's port 0; the first drive connects to
		/// PLC port 0.
		/// </summary>
		public void ConnectPlcAndV90sInTopologyView(bool showTiaPortalUiDuringBuild)
		{
			if (showTiaPortalUiDuringBuild)
				project.ShowTopologyview();

			for (int i = 0; i < v90.Count; i++)
			{
				if (v90[i].virtualAxis)
					return;

				if (i == 0)
					v90[i].ConnectNetworkPort(1, plc, 0);
				else
					v90[i].ConnectNetworkPort(1, v90[i - 1], 0);
			}
		}
	}
}
