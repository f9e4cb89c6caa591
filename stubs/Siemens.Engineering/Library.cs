// Plain stand-in for Siemens.Engineering.Library (and .MasterCopies) of TIA Portal's Openness
// API: global libraries and their master copies, held in memory. Of the system libraries TIA
// Portal installs, only the drive library this project copies blocks from is listed.
using System.Collections.Generic;
using System.IO;
using Siemens.Engineering.Library.MasterCopies;

namespace Siemens.Engineering.Library
{
    public enum OpenMode
    {
        ReadOnly,
        ReadWrite
    }

    public class GlobalLibraryInfo
    {
        public string Name { get; internal set; }
    }

    public class GlobalLibrary : EngineeringObject
    {
        public MasterCopyFolder MasterCopyFolder { get; } = new MasterCopyFolder();
    }

    public class UserGlobalLibrary : GlobalLibrary
    {
    }

    public class GlobalLibraryComposition
    {
        public UserGlobalLibrary Open(FileInfo path, OpenMode openMode)
        {
            return OpenWithUpgrade(path);
        }

        public UserGlobalLibrary OpenWithUpgrade(FileInfo path)
        {
            if (!path.Exists)
                throw new EngineeringException("The library '" + path.FullName + "' does not exist");
            return new UserGlobalLibrary { Name = Path.GetFileNameWithoutExtension(path.Name) };
        }

        public IList<GlobalLibraryInfo> GetGlobalLibraryInfos()
        {
            return new List<GlobalLibraryInfo> { new GlobalLibraryInfo { Name = "Drive_Lib_S7_1200_1500" } };
        }

        /// <summary>
        /// The drive library's folder "03_SINAMICS" holds the blocks "SINA_POS" and "SINA_SPEED".
        /// </summary>
        public GlobalLibrary Open(GlobalLibraryInfo libraryInfo)
        {
            if (libraryInfo == null)
                throw new EngineeringException("No library was given");
            var library = new GlobalLibrary { Name = libraryInfo.Name };
            var folder = library.MasterCopyFolder.Folders.AddNew(new MasterCopyFolder { Name = "03_SINAMICS" });
            folder.MasterCopies.AddNew(new MasterCopy { Name = "SINA_POS" });
            folder.MasterCopies.AddNew(new MasterCopy { Name = "SINA_SPEED" });
            return library;
        }
    }
}

namespace Siemens.Engineering.Library.MasterCopies
{
    public class MasterCopyFolder : EngineeringObject
    {
        public Composition<MasterCopyFolder> Folders { get; } = new Composition<MasterCopyFolder>();

        public Composition<MasterCopy> MasterCopies { get; } = new Composition<MasterCopy>();
    }

    public class MasterCopy : EngineeringObject
    {
    }
}
