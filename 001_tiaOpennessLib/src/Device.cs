/*
 * Base class for hardware devices built through TIA Portal Openness. Subclasses supply the order
 * number and version; this class holds addressing defaults and the created hardware device, and
 * wraps device-item lookups and PROFINET wiring. SetNetworkInterface resolves the interface once
 * and caches it. The property setter and the Connect methods all read that cached interface, so it
 * must be set first, and ConnectNetworkPort needs it on both devices.
 */
using System.Linq;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;

namespace tiaOpennessLib
{	
	public abstract class Device
	{		
		public string name = "Device";		
		public string ipAddress = "192.168.25.201";
		public string subnetMask = "255.255.255.0";		
		public string profinetName {get;set;}="device";
		
		public abstract string orderNo	{ get; set; }
		public abstract string version { get; set; }

		public string typeIdentifierExtension { get; set; }

		public Siemens.Engineering.HW.Device device { get; set; }
		public Siemens.Engineering.HW.Features.NetworkInterface networkInterface {get;set;}

		public string GetDescription() 
		{
			return name + " (" + orderNo+ ") " + version;
		}

		/// <summary>
		/// Searches only the device's top-level items by exact name and returns null when none
		/// matches.
		/// </summary>
		public DeviceItem GetDeviceItem(string name)
		{
			return device.DeviceItems.FirstOrDefault(x=>x.Name == name);
		}

		public DeviceItem GetDeviceItemFromDeviceItem(DeviceItem device, string name)
		{
			return device.DeviceItems.FirstOrDefault(x=>x.Name == name);
		}

		/// <summary>
		/// Walks from the item named after the device, to its "Drive object" child, to that child's
		/// "Telegram" item. Each step searches the children of the item found before it.
		/// </summary>
		public DeviceItem GetTelegramObject()
		{					
			return GetDeviceItemFromDeviceItem(GetDeviceItemFromDeviceItem(GetDeviceItem(name),"Drive object"),"Telegram");						
		}
		
		public void ShowDeviceView()
		{						
			device.ShowInEditor(Siemens.Engineering.HW.View.Device);
		}
				
		/// <summary>
		/// Once an interface is cached, later calls do nothing, even when they pass a different
		/// name.
		/// </summary>
		public virtual void SetNetworkInterface(string networkInterfaceName="PROFINET interface_1")
		{
			if(networkInterface==null)
				networkInterface = GetDeviceItemFromDeviceItem(GetDeviceItem(name),networkInterfaceName).GetService<NetworkInterface>();			
		}

		/// <summary>
		/// Automatic PROFINET name generation is switched off before the explicit name is written,
		/// so that profinetName is the name kept.
		/// </summary>
		public virtual void SetNetworkInterfaceProperties(int node=0)
		{
			var network = networkInterface.Nodes[node];
			network.SetAttribute("Address", ipAddress);
			network.SetAttribute("PnDeviceNameAutoGeneration",false);
			network.SetAttribute("PnDeviceName",profinetName);	
		}
		
		public void ConnectNetworkInterfaceToSubnet(Subnet subnet, int node=0)
		{
			networkInterface.Nodes[node].ConnectToSubnet(subnet);			
		}
		
		public void ConnectNetworkInterfaceToIOSystem(IoSystem ioSystem)
		{											
			networkInterface.IoConnectors[0].ConnectToIoSystem(ioSystem);
		}
		
		public void ConnectNetworkPort(int portNumber, Device connectedDevice, int connectedDevicePortNumber)
		{										
			networkInterface.Ports[portNumber].ConnectToPort(connectedDevice.networkInterface.Ports[connectedDevicePortNumber]);
		}
	}
}
