/*
 * Describes a drive device with defaults for its axis type, encoder type, hardware numbers and
 * version, and derives its name, PROFINET name and IP address from a drive number and the PLC's IP
 * address.
 */
using System;

namespace tiaOpennessLib.Types
{
    public class DriveObject : Device
    {
        public tiaOpennessLib.Enum.Axis.AxisType axisType = tiaOpennessLib.Enum.Axis.AxisType.Position;
        public override string orderNo { get; set; } = "6SL3 210-5FB10-1UF0";
        public override string version { get; set; } = "V1.3";
        public string motorOrderNo = "1FL6024-2AF21-1xx1";
        public tiaOpennessLib.Enum.Axis.EncoderType encoderType = tiaOpennessLib.Enum.Axis.EncoderType.Incremental;

        public bool isGsd;
        public bool virtualAxis;
        public bool motorHasHoldingBrake;

        public DriveObject(int driveNumber, string plcIpAddress)
        {
            name = "Drive_" + driveNumber.ToString();
            // Drive number 3 gives the name "Drive_3" and the PROFINET name "drive_3".
            profinetName = name.ToLower().Replace(" ", "_");
            SetIpAddress(driveNumber, plcIpAddress);
        }

        public void SetIpAddress(int driveNumber = 1, string plcIpAddress = "192.168.25.200")
        {
            int idx = plcIpAddress.LastIndexOf('.') + 1;
            // Keeps everything up to the last dot and adds driveNumber to the last number, so a
            // PLC address ending in .200 with drive 3 gives one ending in .203; a non-numeric last
            // part makes Convert.ToInt32 throw.
            ipAddress = plcIpAddress.Substring(0, idx) + (Convert.ToInt32(plcIpAddress.Substring(idx, plcIpAddress.Length - idx)) + driveNumber);
        }

        public override void SetNetworkInterface(string networkInterfaceName = "PROFINET interface")
        {
            base.SetNetworkInterface(networkInterfaceName);
        }
    }
}
