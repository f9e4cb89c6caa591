// Plain stand-in for Siemens.Engineering.HW of TIA Portal's Openness API: devices, their items
// and the network they share, held in memory. TIA Portal's hardware catalog isn't rebuilt: the
// devices this project creates are laid out as the portal lays them out.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.SW;

namespace Siemens.Engineering.HW
{
    public enum View
    {
        Device,
        Network,
        Topology
    }

    /// <summary>
    /// A device or device item. What may be plugged into it follows its role: an S120 control
    /// unit takes line and motor modules, a drive axis one motor, a GSD drive one submodule in
    /// slot 2.
    /// </summary>
    public abstract class HardwareObject : EngineeringObject
    {
        internal HardwareObject parent;
        internal string role = "";
        internal int position;

        internal string TypeIdentifier { get; set; }

        public Composition<DeviceItem> DeviceItems { get; } = new Composition<DeviceItem>();

        internal string Path => parent == null ? Name : parent.Path + "/" + Name;

        internal DeviceItem AddItem(string name, string typeIdentifier = "", int position = 0)
        {
            return DeviceItems.AddNew(new DeviceItem { Name = name, TypeIdentifier = typeIdentifier, position = position, parent = this });
        }

        /// <summary>
        /// Adds an item holding a PROFINET interface with one node, one IO controller or IO
        /// connector, and two ports.
        /// </summary>
        internal void AddInterface(string name, bool ioController)
        {
            var item = AddItem(name);
            item.services[typeof(NetworkInterface)] = new NetworkInterface(item, ioController);
        }

        /// <summary>
        /// The name a new item takes when this object accepts it, or null when it doesn't.
        /// </summary>
        private string PlugName(string typeIdentifier, int position)
        {
            var orderNo = typeIdentifier.Replace("OrderNumber:", "");
            switch (role)
            {
                case "S120" when orderNo.Length > 8 && orderNo[5] == '2':
                    return "Motor Module_" + (DeviceItems.Count(x => x.Name.StartsWith("Motor Module_")) + 1);
                case "S120" when orderNo.Length > 8 && orderNo[5] == '3':
                    return "Line Module";
                case "Drive axis":
                    return DeviceItems.Count == 0 ? "Motor" : null;
                case "Drive_1":
                    return position == 2 && typeIdentifier.Contains("/SM/") && DeviceItems.All(x => x.position != 2)
                        ? typeIdentifier.Substring(typeIdentifier.LastIndexOf('/') + 1) : null;
                default:
                    return null;
            }
        }

        public bool CanPlugNew(string typeIdentifier, string name, int position)
        {
            return PlugName(typeIdentifier, position) != null;
        }

        /// <summary>
        /// A motor module also adds the next "Drive axis_N" item to the device, two for a double
        /// motor module (character 8 of the order number is 2).
        /// </summary>
        public DeviceItem PlugNew(string typeIdentifier, string name, int position)
        {
            var plugName = PlugName(typeIdentifier, position);
            if (plugName == null)
                throw new EngineeringException("'" + typeIdentifier + "' can't be plugged into '" + Name + "' at position " + position);

            var item = AddItem(string.IsNullOrEmpty(name) ? plugName : name, typeIdentifier, position);
            if (plugName.StartsWith("Motor Module_"))
            {
                var axes = typeIdentifier.Replace("OrderNumber:", "")[8] == '2' ? 2 : 1;
                for (int i = 0; i < axes; i++)
                    AddItem("Drive axis_" + (DeviceItems.Count(x => x.role == "Drive axis") + 1)).role = "Drive axis";
            }
            return item;
        }

        /// <summary>
        /// There is no user interface here, so nothing is shown.
        /// </summary>
        public void ShowInEditor(View view)
        {
        }

        internal void Write(StringBuilder text, int depth)
        {
            Line(text, depth, (parent == null ? "Device \"" : "Item \"") + Name + "\" " + TypeIdentifier
                + (position > 0 && position < 65535 ? " @" + position : "") + AttributeText());
            GetService<NetworkInterface>()?.Write(text, depth + 1);
            GetService<SoftwareContainer>()?.Software.Write(text, depth + 1);
            foreach (var item in DeviceItems)
                item.Write(text, depth + 1);
        }
    }

    public class Device : HardwareObject
    {
    }

    public class DeviceItem : HardwareObject
    {
    }

    public class DeviceComposition : Composition<Device>
    {
        /// <summary>
        /// Creates the device deviceName (name when null) holding the item name, laid out by the
        /// type identifier: a CPU, a V90 PN, a V90 from its GSD, or an S120 control unit.
        /// </summary>
        public Device CreateWithItem(string typeIdentifier, string name, string deviceName)
        {
            var device = new Device { Name = deviceName ?? name, TypeIdentifier = typeIdentifier };
            var item = device.AddItem(name, typeIdentifier);

            if (typeIdentifier.EndsWith("/S120"))
            {
                item.AddInterface("PROFINET interface", false);
                device.role = "S120";
            }
            else if (typeIdentifier.StartsWith("OrderNumber:6ES7 "))
            {
                item.AddInterface("PROFINET interface_1", true);
                item.services[typeof(SoftwareContainer)] = new SoftwareContainer(new PlcSoftware(name));
            }
            else if (typeIdentifier.StartsWith("OrderNumber:6SL3 210-5F"))
            {
                item.AddInterface("PROFINET interface", false);
                item.AddItem("Drive object").AddItem("Telegram");
            }
            else if (typeIdentifier.StartsWith("GSD:") && typeIdentifier.Contains("/DAP/"))
            {
                item.AddInterface("PN-IO", false);
                item.AddItem("Drive_1").role = "Drive_1";
            }
            else
                throw new EngineeringException("'" + typeIdentifier + "' is not in the hardware catalog");

            return AddNew(device);
        }
    }

    public class Subnet : EngineeringObject
    {
        internal readonly List<Node> nodes = new List<Node>();

        internal string TypeIdentifier { get; set; }

        internal void Write(StringBuilder text)
        {
            Line(text, 0, "Subnet \"" + Name + "\" " + TypeIdentifier);
            foreach (var node in nodes)
                Line(text, 1, "Node \"" + node.owner.owner.Path + "\"");
        }
    }

    public class SubnetComposition : Composition<Subnet>
    {
        public Subnet Create(string typeIdentifier, string name)
        {
            return AddNew(new Subnet { Name = name, TypeIdentifier = typeIdentifier });
        }
    }

    public class Node : EngineeringObject
    {
        internal NetworkInterface owner;
        internal Subnet subnet;

        public void ConnectToSubnet(Subnet subnet)
        {
            this.subnet = subnet;
            subnet.nodes.Add(this);
        }
    }

    public class IoSystem : EngineeringObject
    {
        internal readonly List<IoConnector> connectors = new List<IoConnector>();
    }

    public class IoController : EngineeringObject
    {
        internal IoSystem ioSystem;

        public IoSystem CreateIoSystem(string name)
        {
            if (ioSystem != null)
                throw new EngineeringException("The IO controller already has the IO system '" + ioSystem.Name + "'");
            return ioSystem = new IoSystem { Name = name };
        }
    }

    public class IoConnector : EngineeringObject
    {
        internal NetworkInterface owner;
        internal IoSystem ioSystem;

        public void ConnectToIoSystem(IoSystem ioSystem)
        {
            this.ioSystem = ioSystem;
            ioSystem.connectors.Add(this);
        }
    }
}
