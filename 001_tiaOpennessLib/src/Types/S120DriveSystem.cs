/*
 * Models one S120 drive line-up: a control unit, an optional line module, and lists of single and
 * double motor modules with one Axis entry per drive axis. The Add methods only record modules and
 * axes in the lists; the matching Create methods then plug hardware into controlUnit.device, so
 * the control unit device must exist first and each Create call needs its module already added.
 * Each plugged motor module is followed by a lookup of the drive object named "Drive axis_" plus
 * the axis number, and the motor is plugged under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace tiaOpennessLib.Types
{
    public class S120DriveSystem
    {
        public S120System.ControlUnit controlUnit = new S120System.ControlUnit();
        public S120System.LineModule lineModule = new S120System.LineModule();
        public IList<S120System.SingleMotorModule> singleMotorModules = new List<S120System.SingleMotorModule>();
        public IList<S120System.DoubleMotorModule> doubleMotorModules = new List<S120System.DoubleMotorModule>();
        public IList<S120System.Axis> axes = new List<S120System.Axis>();

        public S120DriveSystem(int driveNumber = 1)
        {
            // Drive number 2 names the control unit "Drive_2" with the PROFINET name "drive_2",
            // replacing the ControlUnit default.
            controlUnit.name = "Drive_" + driveNumber.ToString();
            controlUnit.profinetName = controlUnit.name.ToLower();
        }

        public void CreateLineModule()
        {
            // An order number of exactly "N/A" skips the line module; otherwise it is plugged into
            // the control unit under the line module's name.
            if (lineModule.orderNo != "N/A")
                lineModule.device = controlUnit.device.PlugNew("OrderNumber:" + lineModule.orderNo, lineModule.name, 65535);
        }

        public void AddSingleMotorModule(int axisNo, int motorModuleIndex)
        {
            singleMotorModules.Add(new S120System.SingleMotorModule(axisNo));
            // Records axis axisNo as the first axis of module motorModuleIndex; the module itself
            // goes to the end of singleMotorModules, so CreateSingleMotorModule must later receive
            // its 1-based position in that list.
            axes.Add(new S120System.Axis(tiaOpennessLib.Enum.S120.MotorModuleType.Single, axisNo, motorModuleIndex, 1));
        }

        public void CreateSingleMotorModule(int motorModuleIndex)
        {
            // motorModuleIndex is 1-based, so 1 selects the first entry of singleMotorModules.
            singleMotorModules[motorModuleIndex - 1].device = controlUnit.device.PlugNew("OrderNumber:" + singleMotorModules[motorModuleIndex - 1].orderNo, "", 65535);
            Siemens.Engineering.HW.DeviceItem driveObject = controlUnit.GetDeviceItem("Drive axis_" + singleMotorModules[motorModuleIndex - 1].axisNo.ToString());
            singleMotorModules[motorModuleIndex - 1].motor = driveObject.PlugNew("OrderNumber:" + singleMotorModules[motorModuleIndex - 1].motorOrderNo, "", 65535);
        }

        public void AddDoubleMotorModule(int firstAxisNo, int motorModuleIndex)
        {
            doubleMotorModules.Add(new S120System.DoubleMotorModule(firstAxisNo, firstAxisNo + 1));
            // A double module covers two consecutive axes: firstAxisNo 3 records "Drive axis_3" as
            // module axis 1 and "Drive axis_4" as module axis 2.
            axes.Add(new S120System.Axis(tiaOpennessLib.Enum.S120.MotorModuleType.Double, firstAxisNo, motorModuleIndex, 1));
            axes.Add(new S120System.Axis(tiaOpennessLib.Enum.S120.MotorModuleType.Double, firstAxisNo + 1, motorModuleIndex, 2));
        }

        public void CreateDoubleMotorModule(int motorModuleIndex)
        {
            doubleMotorModules[motorModuleIndex - 1].device = controlUnit.device.PlugNew("OrderNumber:" + doubleMotorModules[motorModuleIndex - 1].orderNo, "", 65535);

            Siemens.Engineering.HW.DeviceItem driveObject = controlUnit.GetDeviceItem("Drive axis_" + doubleMotorModules[motorModuleIndex - 1].axis1No.ToString());
            doubleMotorModules[motorModuleIndex - 1].motor1 = driveObject.PlugNew("OrderNumber:" + doubleMotorModules[motorModuleIndex - 1].motor1OrderNo, "", 65535);

            driveObject = controlUnit.GetDeviceItem("Drive axis_" + doubleMotorModules[motorModuleIndex - 1].axis2No.ToString());
            doubleMotorModules[motorModuleIndex - 1].motor2 = driveObject.PlugNew("OrderNumber:" + doubleMotorModules[motorModuleIndex - 1].motor2OrderNo, "", 65535);
        }
    }
}
