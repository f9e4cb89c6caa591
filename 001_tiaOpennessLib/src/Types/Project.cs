/*
 * Holds a TIA Portal project handle with its name and folder, builds the project file path, and
 * wraps save, close, device creation, editor views and subnet creation with errors that carry
 * context. Every method except the path helpers needs obj set beforehand. CreateNewDevice turns a
 * Device's order number, version and type identifier extension into the type identifier string the
 * API expects, and stores the created device back on that Device.
 */
using System;
using static tiaOpennessLib.Enum.TIA;
using System.Linq;

namespace tiaOpennessLib.Types
{
    public class Project
    {
        /// <summary>
        /// The open engineering project; Save, Close and CreateNewDevice throw while it is null.
        /// </summary>
        public Siemens.Engineering.Project obj;
        public string name;
        public string path;
        /// <summary>
        /// CheckIfProjectExists reads this field rather than the result of GetFullPath, so it must
        /// be set separately.
        /// </summary>
        public string fullPath;

        public Project()
        {
        }

        /// <summary>
        /// V14SP1 maps to ".ap14"; every other version maps to ".ap15".
        /// </summary>
        public string GetFiletypeExtenstion(Versions tiaPortalVersion)
        {
            string output = string.Empty;
            switch (tiaPortalVersion)
            {
                case tiaOpennessLib.Enum.TIA.Versions.V14SP1:
                    {
                        output = ".ap14";
                        break;
                    }
                default:
                    {
                        output = ".ap15";
                        break;
                    }
            }

            return output;
        }

        public string GetFullPath(Versions tiaPortalVersion)
        {
            // Path "C:\Projects", name "Demo" and V14SP1 give "C:\Projects\Demo\Demo.ap14";
            // Path.GetFullPath also resolves a relative path against the working directory.
            return System.IO.Path.GetFullPath(path + "\\" + name + "\\" + name + GetFiletypeExtenstion(tiaPortalVersion));
        }

        public bool CheckIfProjectExists()
        {
            if (string.IsNullOrEmpty(fullPath))
                throw new Exception("Error while checking if project exists: Project path is null or empty.");

            // The field is overwritten with its normalized absolute form before the existence
            // check.
            fullPath = System.IO.Path.GetFullPath(fullPath);
            return System.IO.File.Exists(fullPath);
        }

        public bool SaveProject()
        {
            if (obj == null)
                throw new Exception("Error while saving project: TIA Portal project object is null.");

            // Returns true on success; a failure is rethrown with the original message, so false
            // is never returned, and CloseProject behaves the same way.
            try
            {
                obj.Save();
                return true;
            }
            catch (Exception e)
            {
                throw new Exception("Error while saving project: " + e.Message + ".");
            }
        }

        public bool CloseProject()
        {
            if (obj == null)
                throw new Exception("Error while closing project: TIA Portal project object is null.");

            try
            {
                obj.Close();
                return true;
            }
            catch (Exception e)
            {
                throw new Exception("Error while closing project: " + e.Message + ".");
            }
        }

        public void CreateNewDevice(Device device)
        {
            string deviceItemName = string.Empty;
            if (obj == null)
                throw new Exception("Error while creating new device: project is null or empty.");
            if (string.IsNullOrEmpty(device.name))
                throw new Exception("Error while creating new device: name is null or empty.");
            if (string.IsNullOrEmpty(device.orderNo))
                throw new Exception("Error while creating new device: order number is null or empty.");

            string deviceItemComposition;
            // An order number containing "GSD:" is used as is, and otherwise it gets the
            // "OrderNumber:" prefix; version and extension are each appended after a slash when
            // present, so order "A" with version "V1" and no extension gives "OrderNumber:A/V1".
            if (device.orderNo.Contains("GSD:") == false)
                deviceItemComposition = "OrderNumber:" + device.orderNo;
            else
                deviceItemComposition = device.orderNo;
            if (string.IsNullOrEmpty(device.version) == false)
                deviceItemComposition = deviceItemComposition + "/" + device.version;
            if (string.IsNullOrEmpty(device.typeIdentifierExtension) == false)
                deviceItemComposition = deviceItemComposition + "/" + device.typeIdentifierExtension;

            // For the "S120" extension, which ControlUnit sets, the device item name is passed as
            // null; other devices name the item after the device.
            if (device.typeIdentifierExtension == "S120")
                deviceItemName = null;
            else
                deviceItemName = device.name;

            try
            {
                device.device = obj.Devices.CreateWithItem(deviceItemComposition, device.name, deviceItemName);
            }
            catch (Exception e)
            {
                throw new Exception("Error while creating new device [" + deviceItemComposition + ", " + device.name + ", " + deviceItemName + "]: " + e.Message);
            }
        }

        public void CreateNewDeviceGsd(Device device)
        {
            // The Device's name is changed in place from underscores to spaces, so later lookups
            // by name see the spaced form.
            device.name = device.name.Replace("_", " ");

            try
            {
                device.device = obj.Devices.CreateWithItem(
                    "GSD:GSDML-V2.32-SIEMENS-SINAMICS_V90-20160711.XML/DAP/IDD_V90PN-V4.7",
                    device.name, device.name
                    );
            }
            catch (Exception e)
            {
                throw new Exception("Error while creating new device GSD [" + device.name + "]: " + e.Message);
            }
        }

        public void ShowNetworkview()
        {
            obj.ShowHwEditor(Siemens.Engineering.HW.View.Network);
        }

        public void ShowTopologyview()
        {
            obj.ShowHwEditor(Siemens.Engineering.HW.View.Topology);
        }

        public Siemens.Engineering.HW.Subnet CreateNewEthernetSubnet(string subnetName = "PN/IE_1")
        {
            // Creates an Ethernet subnet by its system type identifier, under the default name
            // when none is given.
            return obj.Subnets.Create("System:Subnet.Ethernet", subnetName); 
        }
    }
}
