/*
 * Describes a one-axis S120 motor module with its motor order number, motor handle and axis
 * number.
 */
using System;

namespace tiaOpennessLib.Types.S120System
{
    public class SingleMotorModule: MotorModule
    {
        public string motorOrderNo = "XSMIxxx-xxxxx-xxxx";
        public Siemens.Engineering.HW.DeviceItem motor;
        public int axisNo;

        public SingleMotorModule(int AxisNo = 0): base()
        {
            // orderNo is set before type because the type setter reads its length.
            orderNo = "6SL3x2x-1xxxx-xxxx";
            type = tiaOpennessLib.Enum.S120.MotorModuleType.Single;
            axisNo = AxisNo;
            DecodeOrderNumber();
        }
    }
}
