/*
 * Pairs a TIA Portal version with the firmware version strings offered for it; the constructor
 * replaces the default empty list with the given array.
 */
using System.Collections.Generic;
using static tiaOpennessLib.Enum.TIA;

namespace tiaOpennessLib.Types
{
	public class FirmwareVersion
	{
		public FirmwareVersion(Versions TiaPortalVersion, string[] FirmwareVersions)
		{
			tiaPortalVersion = TiaPortalVersion;
			firmwareVersions = FirmwareVersions;
		}

		public Versions tiaPortalVersion { get; set; }

		public IList<string> firmwareVersions { get; set; } = new List<string>();
	}
}
