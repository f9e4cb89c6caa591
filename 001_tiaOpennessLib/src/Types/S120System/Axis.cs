/*
 * Describes one S120 drive axis by its name, by the motor module that drives it, and by which of
 * that module's axes it is.
 */
using System;

namespace tiaOpennessLib.Types.S120System
{
    public class Axis: S120DeviceItem
    {
        public tiaOpennessLib.Enum.S120.MotorModuleType motorModuleType = tiaOpennessLib.Enum.S120.MotorModuleType.Single;
        public int motorModuleIndex = 0;
        /// <summary>
        /// 1 for the first or only axis of a module and 2 for the second axis of a double module,
        /// as S120DriveSystem sets it.
        /// </summary>
        public int motorModuleAxisNo = 1;

        public Axis(tiaOpennessLib.Enum.S120.MotorModuleType Type, int AxisNo, int MotorModuleIndex, int MotorModuleAxisNo)
        {
            name = "Drive axis_" + AxisNo.ToString();
            motorModuleType = Type;
            motorModuleIndex = MotorModuleIndex;
            motorModuleAxisNo = MotorModuleAxisNo;
        }

        public override string orderNo { get; set; }

        public override string version { get; set; }
    }
}
