/*
 * Base for S120 parts, adding a hardware device item handle and a description text to Device.
 */
using Siemens.Engineering.HW;

namespace tiaOpennessLib.Types.S120System
{
    public abstract class S120DeviceItem: Device
    {
        public Siemens.Engineering.HW.DeviceItem device { get; set; }
        public string description { get; set; }
    }
}
