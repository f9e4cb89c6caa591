// Builds a TIA Portal project from the command line, taking the steps the app's build worker
// takes, plus an S120 drive system, then prints the saved project file. Run it from its output
// folder, where the Data\ext sources are:
//   tiaOpennessExample.exe <project folder> <project name> [TechnologyObject|FunctionBlock]
using System;
using System.IO;
using tiaOpennessLib.Types;
using static tiaOpennessLib.Enum.Axis;
using static tiaOpennessLib.Enum.TIA;

namespace tiaOpennessExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: tiaOpennessExample <project folder> <project name> [TechnologyObject|FunctionBlock]");
                return 2;
            }
            var controlType = args.Length > 2 ? (ControlType)System.Enum.Parse(typeof(ControlType), args[2]) : ControlType.TechnologyObject;
            var version = Versions.V15;

            tiaOpennessLib.tiaOpenness.AssemblyResolve(version);
            var system = new TiaSystem();
            system.project.path = args[0];
            system.project.name = args[1];
            system.project.fullPath = system.project.GetFullPath(version);

            // A positioning and a speed axis; technology-object control adds a synchronous and a
            // virtual axis, function-block control drives the V90s through their GSD.
            system.v90.Add(new DriveObject(1, system.plc.ipAddress) { axisType = AxisType.Position, encoderType = EncoderType.Absolute });
            system.v90.Add(new DriveObject(2, system.plc.ipAddress) { axisType = AxisType.Speed });
            if (controlType == ControlType.TechnologyObject)
            {
                system.v90.Add(new DriveObject(3, system.plc.ipAddress) { axisType = AxisType.Synchronous });
                system.v90.Add(new DriveObject(4, system.plc.ipAddress) { virtualAxis = true });
            }
            foreach (var drive in system.v90)
                drive.isGsd = controlType == ControlType.FunctionBlock;

            // One S120 with a smart line module, a single and a double motor module.
            var s120 = new S120DriveSystem(5);
            s120.controlUnit.ipAddress = "192.168.25.205";
            s120.lineModule.orderNo = "6SL3130-6TE21-6Axx";
            s120.AddSingleMotorModule(1, 1);
            s120.AddDoubleMotorModule(2, 1);
            system.s120.Add(s120);

            system.CreateTiaPortalInstance();
            system.CreateNewProject();
            using (var exclusiveAccess = system.tiaPortal.ExclusiveAccess("Starting project build..."))
            {
                system.CreatePLC();
                system.CreateV90Systems();
                system.CreateS120Systems();
                system.NetworkPlc(false, controlType == ControlType.TechnologyObject);
                system.NetworkPlcAndV90s();
                system.NetworkPlcAndS120s();
                system.ConnectPlcAndV90sInTopologyView(false);
                system.ConnectPlcAndS120sInTopologyView(false);

                if (controlType == ControlType.TechnologyObject)
                {
                    system.CreateV90TechnologyObjects(version);
                    system.ConfigureV90TechnologyObjects();
                    system.CreateV90TechnologyObjectFunctionBlocks(version, false);
                }
                else
                {
                    system.ConfigureV90Gsds();
                    system.AddAndConfigureV90DriveLibFunctionBlocks();
                }

                system.project.SaveProject();
                system.project.CloseProject();
            }
            system.DisposeTIAPortalInstance();

            Console.Write(File.ReadAllText(system.project.fullPath));
            return 0;
        }
    }
}
