/*
 * Loads TIA Portal Openness assemblies from the installed product's folder. AssemblyResolve
 * registers a resolve handler for the chosen version. The handler maps each assembly that fails to
 * load to a DLL in that version's PublicAPI directory, which it reads from the registry.
 */
using System;
using System.IO;
using System.Reflection;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.SW;
using Siemens.Engineering.SW.TechnologicalObjects;
using Siemens.Engineering.Library;
using Siemens.Engineering.Library.MasterCopies;
using tiaOpennessLib.Types;
using tiaOpennessLib.Types.S120System;
using static tiaOpennessLib.Enum.S120;
using static tiaOpennessLib.Enum.TIA;
using static tiaOpennessLib.Enum.Axis;
using tiaOpennessLib.SelectionData;

namespace tiaOpennessLib
{
    public class tiaOpenness
    {
        public static void AssemblyResolve(Versions tiaPortalVersion)
        {
            // Each call adds another handler; none is ever removed.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => MyResolver(sender, args, tiaPortalVersion);
        }

        private static Assembly MyResolver(object sender, ResolveEventArgs args, Versions tiaPortalVersion)
        {
            var version = tiaPortalVersion.ToString().Replace("SP1", " SP1");

            // Takes the simple name before the first comma of the full assembly name. Without a
            // comma the handler returns null and does not resolve the request.
            int index = args.Name.IndexOf(',');
            if (index == -1)
                return null;

            var assemblyName = args.Name.Substring(0, index) + ".dll";

            // The two characters after the first character of the version name select the registry
            // key. The installation's Path value, followed by PublicAPI and the version name,
            // gives the folder. If the key is missing, the path becomes relative to the current
            // directory.
            var assemblyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Siemens\Automation\_InstalledSW\TIAP" + version.Substring(1, 2) + "\\TIA_Opns");
            var rootDirectory = assemblyKey?.GetValue("Path") + "PublicAPI\\" + version;
            assemblyKey?.Dispose();
            var fullPath = Path.Combine(rootDirectory, assemblyName);
            var defaultPath = Path.GetFullPath(fullPath);

            if (File.Exists(defaultPath))
                return Assembly.LoadFrom(defaultPath);

            return null;
        }
    }
}
