/*
 * Describes an S120 control unit device whose description text is rebuilt whenever its order
 * number or version is set, and whose network setup can turn on isochronous mode.
 */
using System;
using tiaOpennessLib.Types;

namespace tiaOpennessLib.Types.S120System
{
    public class ControlUnit: Device
    {
        public string description;

        private string _orderNo;
        private string _version;

        public override string orderNo
        {
            get
            {
                return _orderNo;
            }
            set
            {
                _orderNo = value;
                // Keeps description in step with the new order number, as the version setter does
                // for the version.
                UpdateDescription();
            }
        }

        public override string version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
                UpdateDescription();
            }
        }

        public ControlUnit():base()
        {
            name = "Drive_1";
            orderNo = "6SL3040-1MA01-0Axx";
            version = "V5.1.1";
            profinetName = name.ToLower().Replace(" ", "_");
            // The "S120" extension makes Project.CreateNewDevice append it to the type identifier
            // and pass a null device item name.
            typeIdentifierExtension = "S120";
            UpdateDescription();
        }

        public void UpdateDescription()
        {
            description = "CU320-2 PN (" + orderNo + ") " + version;
        } 

        public override void SetNetworkInterface(string networkInterfaceName = "PROFINET interface")
        {
            base.SetNetworkInterface(networkInterfaceName);
        }

        public void SetNetworkInterfaceProperties(bool profinetIrtRequired, int node = 0)
        {
            base.SetNetworkInterfaceProperties(node);

            if (profinetIrtRequired)
            { 
                // Isochronous mode is turned on only when IRT is required; otherwise the attribute
                // is left as it was.
                networkInterface.SetAttribute("IsochronousMode", true);
            }
        }
    }
}
