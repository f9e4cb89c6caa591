/*
 * Wraps a PLC device and its PLC software in the TIA Portal Openness API: it creates technology
 * objects, fills in their axis parameters from a DriveObject, wires them to drive telegrams and
 * master axes, and imports blocks from external source files. SetPlcSoftware must run before any
 * method that touches plcSoftware, and it needs the device already created so that GetDeviceItem
 * can find the item named after the PLC. Every block import goes through
 * CreateBlockFromExternalSource; the other import methods copy or rewrite a source file into a
 * temporary file, import it, then delete it.
 */
using System;
using static tiaOpennessLib.Enum.Axis;

namespace tiaOpennessLib.Types
{
    public class PLC : Device
    {
        public Siemens.Engineering.SW.PlcSoftware plcSoftware { get; set; }
        public override string orderNo { get; set; }
        public override string version { get; set; }

        public PLC()
        {
            name = "PLC";
            orderNo = "6ES7 516-3AN01-0AB0";
            version = "V2.5";
            ipAddress = "192.168.25.200";
            profinetName = "plc";
        }

        public void CreateTechnologyObject(string name, string type, string version)
        {
            // The object is named with a "TO_" prefix, so name "Axis_1" gives "TO_Axis_1"; version
            // is parsed by System.Version, so text that is not a dotted number throws before
            // anything is created.
            plcSoftware.TechnologicalObjectGroup.TechnologicalObjects.Create("TO_" + name, type, new Version(version));
        }

        /// <summary>
        /// Writes the parameters shared by positioning and synchronous axes; the default Absolute
        /// encoder sets Sensor[1].Type to 2, while Incremental sets 0.
        /// </summary>
        public void SetPositioningAxisTechnologyObjectParameters(Siemens.Engineering.SW.TechnologicalObjects.TechnologicalInstanceDB techObject, EncoderType encoderType = EncoderType.Absolute)
        {
            techObject.Parameters.Find("_Actor.Interface.Telegram").Value = 105;
            techObject.Parameters.Find("_Sensor[1].Interface.Telegram").Value = 105;
            techObject.Parameters.Find("PositionControl.EnableDSC").Value = true;
            techObject.Parameters.Find("Actor.DataAdaption").Value = 1;
            techObject.Parameters.Find("Sensor[1].DataAdaption").Value = 1;
            techObject.Parameters.Find("Sensor[1].Type").Value = encoderType == EncoderType.Incremental ? 0 : 2;
        }

        /// <summary>
        /// A synchronous axis gets exactly the positioning-axis parameter set, and nothing specific
        /// to synchronous axes is written.
        /// </summary>
        public void SetSynchronousAxisTechnologyObjectParameters(Siemens.Engineering.SW.TechnologicalObjects.TechnologicalInstanceDB techObject, EncoderType encoderType = EncoderType.Absolute)
        {
            SetPositioningAxisTechnologyObjectParameters(techObject, encoderType);
        }

        /// <summary>
        /// Only the actor telegram and the actor data adaption are written here; no sensor
        /// parameters are touched.
        /// </summary>
        public void SetSpeedAxisTechnologyObjectParameters(Siemens.Engineering.SW.TechnologicalObjects.TechnologicalInstanceDB techObject)
        {
            techObject.Parameters.Find("_Actor.Interface.Telegram").Value = 2;
            techObject.Parameters.Find("Actor.DataAdaption").Value = 1;
        }

        public void SetTechnologyObjectParameters(Siemens.Engineering.SW.TechnologicalObjects.TechnologicalInstanceDB techObject, DriveObject drive)
        {
            // Dispatch is on the object's system library element, not on the drive's axisType
            // field, so the technology object's own type decides; the drive only supplies the
            // encoder type, which speed axes ignore. Any other element name throws.
            switch (techObject.OfSystemLibElement)
            {
                case "TO_PositioningAxis":
                    SetPositioningAxisTechnologyObjectParameters(techObject, drive.encoderType);
                    break;
                case "TO_SpeedAxis":
                    SetSpeedAxisTechnologyObjectParameters(techObject);
                    break;
                case "TO_SynchronousAxis":
                    SetSynchronousAxisTechnologyObjectParameters(techObject, drive.encoderType);
                    break;
                default:
                    throw new Exception("Error invalid technology object type.  Could not set technology object parameters for " + techObject.Name + " of type " + techObject.OfSystemLibElement);
            }
        }

        public void ConnectTechnologyObjectToDriveTelegram(Siemens.Engineering.SW.TechnologicalObjects.TechnologicalInstanceDB techObject,
                                                                                                    Siemens.Engineering.HW.DeviceItem telegram)
        {
            // The connection service comes from the technology object; the result of Connect is
            // checked through IsConnected afterward, and a failed connection becomes an exception
            // naming the object.
            Siemens.Engineering.SW.TechnologicalObjects.Motion.AxisHardwareConnectionProvider axisHardwareConnectionProvider = techObject.GetService<Siemens.Engineering.SW.TechnologicalObjects.Motion.AxisHardwareConnectionProvider>();
            axisHardwareConnectionProvider.ActorInterface.Connect(telegram);
            if (axisHardwareConnectionProvider.ActorInterface.IsConnected == false)
                throw new Exception("Error could not connect technology object \"" + techObject.Name + "\" to drive telegram");
        }

        public void SetSynchronousAxisMasterAxis(Siemens.Engineering.SW.TechnologicalObjects.TechnologicalInstanceDB synchronousAxis,
                                                                                                    Siemens.Engineering.SW.TechnologicalObjects.TechnologicalInstanceDB masterAxis,
                                                                                                    bool useActualValueCoupling = false)
        {
            // With actual-value coupling the master goes into ActualValueCoupling, otherwise into
            // SetPointCoupling; each call adds one more master and does not clear existing ones.
            if (useActualValueCoupling)
                synchronousAxis.GetService<Siemens.Engineering.SW.TechnologicalObjects.Motion.SynchronousAxisMasterValues>().ActualValueCoupling.Add(masterAxis);
            else
                synchronousAxis.GetService<Siemens.Engineering.SW.TechnologicalObjects.Motion.SynchronousAxisMasterValues>().SetPointCoupling.Add(masterAxis);
        }

        public void SetPlcSoftware()
        { 
            // The as cast leaves plcSoftware null if the container's software is not PLC software,
            // and later calls that use plcSoftware then fail with a null reference.
            plcSoftware = GetDeviceItem(name).GetService<Siemens.Engineering.HW.Features.SoftwareContainer>().Software as Siemens.Engineering.SW.PlcSoftware;
        }

        public void CreateBlockFromExternalSource(string path)
        {
            // Every source is imported as "Temp_Source" and then deleted, even when generation
            // fails, so only one import can be active at a time.
            Siemens.Engineering.SW.ExternalSources.PlcExternalSource myExternalSource = plcSoftware.ExternalSourceGroup.ExternalSources.CreateFromFile("Temp_Source", path);
            try
            {
                myExternalSource.GenerateBlocksFromSource();
            }
            finally
            {
                myExternalSource.Delete();
            }
        }

        void CreateFunctionBlockFromExternalSource(string path)
        {
            // Requires ".scl" in the path: "Fb.scl" becomes "Fb_temp.scl" in the same folder, and
            // without ".scl", IndexOf returns -1 and Substring throws.
            string modifiedPath = path.Substring(0, path.IndexOf(".scl")) + "_temp.scl";
            System.IO.File.WriteAllText(modifiedPath, System.IO.File.ReadAllText(path));
            CreateBlockFromExternalSource(modifiedPath);
            System.IO.File.Delete(modifiedPath);
        }

        public void CreateTechnologyObjectFunctionBlockFromSource(string path, string technologyObjectVersion)
        {
            string modifiedPath = path.Substring(0, path.IndexOf(".scl")) + "_temp.scl";
            // Replaces the literal placeholder LibVersion := 'X.X' with the caller's version text
            // before the copy is imported.
            string newText = System.IO.File.ReadAllText(path).Replace("LibVersion := 'X.X'", "LibVersion := '" + technologyObjectVersion + "'");
            System.IO.File.WriteAllText(modifiedPath, newText);
            CreateBlockFromExternalSource(modifiedPath);
            System.IO.File.Delete(modifiedPath);
        }

        public void CreateAxisDataBlockFromSource(string name, string functionBlockType)
        {
            // "Axis 1" becomes "dbAxis_1", which names both the generated block and the temporary
            // file.
            name = "db" + name.Replace(" ", "_");
            // The template and the temporary file both sit under Data\ext\DB relative to the
            // process working directory, not the executable's folder.
            string path = System.Environment.CurrentDirectory + "\\Data\\ext\\DB\\dbAxis.db";
            string modifiedPath = System.Environment.CurrentDirectory + "\\Data\\ext\\DB\\" + name + ".db";
            string text = System.IO.File.ReadAllText(path);
            // Both placeholders are replaced everywhere they occur in the template text.
            text = text.Replace("DATABLOCKNAME", name);
            text = text.Replace("DATABLOCKTYPE", functionBlockType);
            System.IO.File.WriteAllText(modifiedPath, text);
            CreateBlockFromExternalSource(modifiedPath);
            System.IO.File.Delete(modifiedPath);

        }

        public void CreateNewBlockFromExternalSource(string functionPath)
        {
            string newFilePath = "";
            // ".db" is tested first, and only a match after position 0 counts; a path with neither
            // extension leaves newFilePath empty, and WriteAllText then throws.
            if (functionPath.IndexOf(".db") > 0)
                newFilePath = functionPath.Substring(0, functionPath.IndexOf(".db")) + "_temp.db";
            else if (functionPath.IndexOf(".scl") > 0)
                newFilePath = functionPath.Substring(0, functionPath.IndexOf(".scl")) + "_temp.scl";

            string newFileData = System.IO.File.ReadAllText(functionPath);
            System.IO.File.WriteAllText(newFilePath, newFileData);
            CreateBlockFromExternalSource(newFilePath);
            System.IO.File.Delete(newFilePath);

        }

        public void CreateNewBlockFromExternalSourceAndEdit(string functionPath, string functionBody)
        {
            string newFilePath = functionPath.Substring(0, functionPath.IndexOf(".scl")) + "_temp.scl";
            // The source's FUNCTIONBODY placeholder is replaced by the caller's code before
            // import; the path must contain ".scl", as in the other copy methods.
            string newFileData = System.IO.File.ReadAllText(functionPath).Replace("FUNCTIONBODY", functionBody);
            System.IO.File.WriteAllText(newFilePath, newFileData);
            CreateBlockFromExternalSource(newFilePath);
            System.IO.File.Delete(newFilePath);
        }

        public void CreateBlockGroup(string groupName)
        {
            try
            {
                plcSoftware.BlockGroup.Groups.Create(groupName);
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a new exception that keeps only the original message.
                throw new Exception("Error creating plc folder group: " + e.Message);
            }
        }

        public void SetNetworkInterfaceProperties(bool profinetIrtRequired, int node = 0)
        {
            // The base call runs first, then this node's attributes are set directly; node selects
            // the entry in networkInterface.Nodes and defaults to the first.
            base.SetNetworkInterfaceProperties(node);
            Siemens.Engineering.HW.Node n = base.networkInterface.Nodes[node];
            n.SetAttribute("PnDeviceNameSetDirectly", false);
            n.SetAttribute("SubnetMask", subnetMask);
            if (profinetIrtRequired)
                try
                {
                    // Only when IRT is required is the send clock written on the interface; any
                    // failure is replaced by a fixed warning message, and the original exception
                    // is dropped.
                    Int64 sendClock = 4000000;
                    networkInterface.SetAttribute("PnSendClock", sendClock);
                }
                catch (Exception)
                {
                    throw new Exception("Warning: could not set subnet send clock.");
                }
        }

        public Siemens.Engineering.HW.IoSystem CreateProfinetIoSystem(string ioSystemName = "PROFINET_IO_System")
        {
            // Uses the first IO controller of the interface, so networkInterface must already be
            // set, for instance by SetNetworkInterface.
            return networkInterface.IoControllers[0].CreateIoSystem(ioSystemName);
        }
    }
}
