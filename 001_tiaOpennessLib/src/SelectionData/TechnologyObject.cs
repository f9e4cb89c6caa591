/*
 * Maps each tool version to its motion control versions and picks one version to match a PLC
 * firmware version. Each lookup finds the tool version's entry with FirstOrDefault. The version
 * passed must therefore be in MotionControlVersions; otherwise the result is null and the member
 * access on it throws.
 */
using MVVMLib.Models;
using System.Collections.Generic;
using System.Linq;
using static tiaOpennessLib.Enum.TIA;
using tiaOpennessLib.Types;

namespace tiaOpennessLib.SelectionData
{
    public static class TechnologyObject
    {
        public static IList<FirmwareVersion> MotionControlVersions = new List<FirmwareVersion>
        {
            new FirmwareVersion(Versions.V14SP1, new string[3] { "1.0", "2.0", "3.0" }),
            new FirmwareVersion(Versions.V15, new string[4] { "1.0", "2.0", "3.0", "4.0" })
        };

        public static IList<string> GetAllMotionControlVersions(Versions tiaPortalVersion)
        {
            
            return MotionControlVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion).firmwareVersions;
        }

        public static string GetLatestMotionControlVersion(Versions tiaPortalVersion)
        {
            var list = MotionControlVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion).firmwareVersions;
            // The last string is taken as the latest, so the table must list versions in ascending
            // order; V15 gives "4.0" and V14SP1 gives "3.0".
            return list[list.Count - 1];
        }

        public static string GetMotionControlVersionBasedOnPlcFirmwareVersion(Versions tiaPortalVersion, string plcVersion)
        {
            // Only the exact strings "V2.5" and "V2.1" are mapped, whatever the tool version. Any
            // other string, for example "V2.2" with V15, falls back to the latest version, here
            // "4.0".
            switch (plcVersion)
            {
                case "V2.5":
                    return "4.0";
                case "V2.1":
                    return "3.0";
                default:
                    return GetLatestMotionControlVersion(tiaPortalVersion);
            }
        }
    }
}
