using System;
using System.IO;
using System.Text.RegularExpressions;
using tiaOpennessLib.Types;
using Xunit;
using static tiaOpennessLib.Enum.TIA;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tiaOpennessLib.Tests
{
    /// <summary>
    /// A TiaSystem with a portal and a new project in a folder of its own, run from the folder the
    /// Data\ext sources are copied to.
    /// </summary>
    public sealed class TiaProject : IDisposable
    {
        public readonly TiaSystem system = new TiaSystem();
        public readonly string folder = Path.Combine(Path.GetTempPath(), "tiaOpennessTests", Guid.NewGuid().ToString("N"));

        public TiaProject()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(folder);
            system.project.path = folder;
            system.project.name = "Line1";
            system.project.fullPath = system.project.GetFullPath(Versions.V15);
            system.CreateTiaPortalInstance();
            system.CreateNewProject();
        }

        public DriveObject AddDrive(Action<DriveObject> configure)
        {
            var drive = new DriveObject(system.v90.Count + 1, system.plc.ipAddress);
            configure(drive);
            system.v90.Add(drive);
            return drive;
        }

        public string Save()
        {
            system.project.SaveProject();
            return File.ReadAllText(system.project.fullPath);
        }

        /// <summary>
        /// The saved source of a PLC block.
        /// </summary>
        public static string Block(string saved, string name)
        {
            return Regex.Match(saved, "Block \"" + Regex.Escape(name) + "\"\n((?:        .*\n)*)").Groups[1].Value;
        }

        public void Dispose()
        {
            system.DisposeTIAPortalInstance();
            Directory.Delete(folder, true);
        }
    }
}
