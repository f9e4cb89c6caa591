// Plain stand-in for Siemens.Engineering.HW.Features of TIA Portal's Openness API: the services a
// device item offers (its PROFINET interface and ports, its software), held in memory.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Siemens.Engineering.SW;

namespace Siemens.Engineering.HW.Features
{
    public class NetworkInterface : EngineeringObject
    {
        internal readonly DeviceItem owner;

        internal NetworkInterface(DeviceItem owner, bool ioController)
        {
            this.owner = owner;
            Nodes.items.Add(new Node { owner = this });
            if (ioController)
                IoControllers.items.Add(new IoController());
            else
                IoConnectors.items.Add(new IoConnector { owner = this });
            // In this stub every interface gets exactly two ports, named Port_1 and Port_2,
            // whatever the device; in TIA Portal the number and names of ports follow the device's
            // hardware.
            Ports.items.Add(new NetworkPort { Name = "Port_1", owner = this });
            Ports.items.Add(new NetworkPort { Name = "Port_2", owner = this });
        }

        public Composition<Node> Nodes { get; } = new Composition<Node>();
        public Composition<IoController> IoControllers { get; } = new Composition<IoController>();
        public Composition<IoConnector> IoConnectors { get; } = new Composition<IoConnector>();
        public Composition<NetworkPort> Ports { get; } = new Composition<NetworkPort>();

        internal void Write(StringBuilder text, int depth)
        {
            Line(text, depth, "Interface" + AttributeText());
            foreach (var node in Nodes)
                Line(text, depth + 1, "Node" + node.AttributeText() + (node.subnet == null ? "" : " Subnet=\"" + node.subnet.Name + "\""));
            foreach (var controller in IoControllers)
            {
                Line(text, depth + 1, "IoController" + (controller.ioSystem == null ? "" : " IoSystem=\"" + controller.ioSystem.Name + "\""));
                foreach (var connector in controller.ioSystem?.connectors ?? new List<IoConnector>())
                    Line(text, depth + 2, "IoDevice \"" + connector.owner.owner.Path + "\"");
            }
            foreach (var connector in IoConnectors)
                Line(text, depth + 1, "IoConnector" + (connector.ioSystem == null ? "" : " IoSystem=\"" + connector.ioSystem.Name + "\""));
            foreach (var port in Ports)
                Line(text, depth + 1, "Port \"" + port.Name + "\"" + string.Concat(port.partners.Select(p => " -> \"" + p.owner.owner.Path + "/" + p.Name + "\"")));
        }
    }

    /// <summary>
    /// A port keeps each partner it is connected to, alternative partners included.
    /// </summary>
    public class NetworkPort : EngineeringObject
    {
        internal NetworkInterface owner;
        internal readonly List<NetworkPort> partners = new List<NetworkPort>();

        public void ConnectToPort(NetworkPort port)
        {
            partners.Add(port);
            port.partners.Add(this);
        }
    }

    public class SoftwareContainer
    {
        internal SoftwareContainer(Software software)
        {
            Software = software;
        }

        public Software Software { get; }
    }
}
