/*
 * Describes a two-axis S120 motor module with an order number, a device handle and an axis number
 * for each of its two motors.
 */
using System;

namespace tiaOpennessLib.Types.S120System
{
    public class DoubleMotorModule : MotorModule
    {
        public string motor1OrderNo = "XSMIxxx-xxxxx-xxxx";
        public Siemens.Engineering.HW.DeviceItem motor1;
        public int axis1No;
        public string motor2OrderNo = "XSMIxxx-xxxxx-xxxx";
        public Siemens.Engineering.HW.DeviceItem motor2;
        public int axis2No;

        public DoubleMotorModule(int Axis1No = 0, int Axis2No = 0): base()
        {
            orderNo = "6SL3x2x-2xxxx-xxxx";
            // Setting type after orderNo writes '2' at position 8, which the default number
            // already has, so the order number stays unchanged.
            type = tiaOpennessLib.Enum.S120.MotorModuleType.Double;
            axis1No = Axis1No;
            axis2No = Axis2No;
            DecodeOrderNumber();
        }   
    }
}
