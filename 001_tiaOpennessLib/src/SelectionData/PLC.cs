/*
 * Holds a fixed, in-memory catalogue of S7-1200 and S7-1500 CPUs and turns it into combo box and
 * list box items for a selection UI. The family list feeds GetPlcTypes. The two CPU lists feed the
 * availability filters, which keep a CPU only if its firmware table has an entry for the chosen
 * release. A CPU's ListBoxItem value is its order number, and that is the key the firmware lookups
 * match on. A typical flow is family, then CPU for a release, then firmware for that CPU and
 * release. All data is static and shared, and every call builds fresh output lists.
 */
using MVVMLib.Models;
using System.Collections.Generic;
using System.Linq;
using static tiaOpennessLib.Enum.TIA;
using tiaOpennessLib.Types;

namespace tiaOpennessLib.SelectionData
{
    public static class PLC
    {
        #region Variables
        /// <summary>
        /// Each entry's value is the PLCType enum name, so the "S7-1200" entry carries the value
        /// "S71200". The display text and the enum stay linked only through this ToString call.
        /// </summary>
        private static IList<BasicSelectionItem> plcTypes = new List<BasicSelectionItem>()
        {
            new BasicSelectionItem("S7-1200", tiaOpennessLib.Enum.PLC.PLCType.S71200.ToString()),
            new BasicSelectionItem("S7-1500", tiaOpennessLib.Enum.PLC.PLCType.S71500.ToString())
        };

        /// <summary>
        /// Firmware tables pair a release with version strings that have no "V" prefix; the lookup
        /// methods add the prefix. Many CPUs share one table by reference, so editing a table
        /// changes every CPU that points at it. The order of the strings is the order they appear
        /// in the combo box.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersionsS71200_1 = new List<FirmwareVersion>()
        {
            new FirmwareVersion(Versions.V14SP1, new string[]{ "4.0", "4.1", "4.2" }),
            new FirmwareVersion(Versions.V15, new string[]{ "4.0", "4.1", "4.2" })
        };

        /// <summary>
        /// Same as the first S7-1200 table, but without "4.0", for both releases.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersionsS71200_2 = new List<FirmwareVersion>()
        {
            new FirmwareVersion(Versions.V14SP1, new string[]{ "4.1", "4.2" }),
            new FirmwareVersion(Versions.V15, new string[]{ "4.1", "4.2" })
        };

        /// <summary>
        /// Only "4.2" is offered, under both releases.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersionsS71200_3 = new List<FirmwareVersion>()
        {
            new FirmwareVersion(Versions.V14SP1, new string[]{ "4.2" }),
            new FirmwareVersion(Versions.V15, new string[]{ "4.2" })
        };

        /// <summary>
        /// The V15 entry adds "2.5" to the V14SP1 list. A CPU using this table therefore shows
        /// three versions under V14SP1 and four under V15.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersionsS71500_1 = new List<FirmwareVersion>()
        {
            new FirmwareVersion(Versions.V14SP1, new string[]{ "1.8", "2.0", "2.1" }),
            new FirmwareVersion(Versions.V15, new string[]{ "1.8", "2.0", "2.1", "2.5" })
        };

        /// <summary>
        /// This table has only a V15 entry. GetAvailableS71500Plcs therefore leaves every CPU that
        /// uses it out of a V14SP1 listing.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersionsS71500_2 = new List<FirmwareVersion>()
        {
            new FirmwareVersion(Versions.V15, new string[]{ "2.5" })
        };

        /// <summary>
        /// Lists "2.0" and "2.1" under V14SP1, and adds "2.5" under V15.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersionsS71500_3 = new List<FirmwareVersion>()
        {
            new FirmwareVersion(Versions.V14SP1, new string[]{ "2.0", "2.1" }),
            new FirmwareVersion(Versions.V15, new string[]{ "2.0", "2.1", "2.5" })
        };

        /// <summary>
        /// Lists "2.1" only under V14SP1, and adds "2.5" under V15.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersionsS71500_4 = new List<FirmwareVersion>()
        {
            new FirmwareVersion(Versions.V14SP1, new string[]{ "2.1" }),
            new FirmwareVersion(Versions.V15, new string[]{ "2.1", "2.5" })
        };

        /// <summary>
        /// Lists "1.8" only, under both releases.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersionsS71500_5 = new List<FirmwareVersion>()
        {
            new FirmwareVersion(Versions.V14SP1, new string[]{ "1.8" }),
            new FirmwareVersion(Versions.V15, new string[]{ "1.8" })
        };

        /// <summary>
        /// Each SelectionItem passes its order number as both value and orderNo, and lookups take
        /// the first match on value. Order numbers must therefore stay unique within the list. List
        /// order is display order. GetDescription renders the first entry as "CPU 1211C DC/DC/DC
        /// (6ES7 211-1AE40-0XB0)".
        /// </summary>
        private static IList<SelectionItem> s71200 = new List<SelectionItem>()
        {
            new SelectionItem("CPU 1211C DC/DC/DC", "6ES7 211-1AE40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1211C AC/DC/RLY", "6ES7 211-1BE40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1211C DC/DC/RLY", "6ES7 211-1HE40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1212C DC/DC/DC", "6ES7 212-1AE40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1212C AC/DC/RLY", "6ES7 212-1BE40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1212C DC/DC/RLY", "6ES7 212-1HE40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1214C DC/DC/DC", "6ES7 214-1AG40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1214C AC/DC/RLY", "6ES7 214-1BG40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1214C DC/DC/RLY", "6ES7 214-1HG40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1215C DC/DC/DC", "6ES7 215-1AG40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1215C AC/DC/RLY", "6ES7 215-1BG40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1215C DC/DC/RLY", "6ES7 215-1HG40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1217C DC/DC/DC", "6ES7 217-1AG40-0XB0", PLC.firmwareVersionsS71200_1),
            new SelectionItem("CPU 1212FC DC/DC/DC", "6ES7 212-1AF40-0XB0", PLC.firmwareVersionsS71200_3),
            new SelectionItem("CPU 1212FC DC/DC/RLY", "6ES7 212-1HF40-0XB0", PLC.firmwareVersionsS71200_3),
            new SelectionItem("CPU 1214FC DC/DC/DC", "6ES7 214-1AF40-0XB0", PLC.firmwareVersionsS71200_2),
            new SelectionItem("CPU 1214FC DC/DC/RLY", "6ES7 214-1HF40-0XB0", PLC.firmwareVersionsS71200_2),
            new SelectionItem("CPU 1215FC DC/DC/DC", "6ES7 215-1AF40-0XB0", PLC.firmwareVersionsS71200_2),
            new SelectionItem("CPU 1215FC DC/DC/RLY", "6ES7 215-1HF40-0XB0", PLC.firmwareVersionsS71200_2)
        };

        /// <summary>
        /// Several names appear twice with different order numbers and firmware tables. "CPU
        /// 1511C-1 PN" is one example; its two entries stay distinguishable only because
        /// GetDescription appends the order number.
        /// </summary>
        private static IList<SelectionItem> s71500 = new List<SelectionItem>()
        {
            new SelectionItem("CPU 1511C-1 PN", "6ES7 511-1CK00-0AB0", PLC.firmwareVersionsS71500_1), 
            new SelectionItem("CPU 1511C-1 PN", "6ES7 511-1CK01-0AB0", PLC.firmwareVersionsS71500_2), 
            new SelectionItem("CPU 1512C-1 PN", "6ES7 512-1CK00-0AB0", PLC.firmwareVersionsS71500_1), 
            new SelectionItem("CPU 1512C-1 PN", "6ES7 512-1CK01-0AB0", PLC.firmwareVersionsS71500_2),
            new SelectionItem("CPU 1511-1 PN", "6ES7 511-1AK01-0AB0", PLC.firmwareVersionsS71500_1),
            new SelectionItem("CPU 1511-1 PN", "6ES7 511-1AK02-0AB0", PLC.firmwareVersionsS71500_2), 
            new SelectionItem("CPU 1513-1 PN", "6ES7 513-1AL01-0AB0", PLC.firmwareVersionsS71500_1), 
            new SelectionItem("CPU 1513-1 PN", "6ES7 513-1AL02-0AB0", PLC.firmwareVersionsS71500_2), 
            new SelectionItem("CPU 1515-2 PN", "6ES7 515-2AM01-0AB0", PLC.firmwareVersionsS71500_1),
            new SelectionItem("CPU 1516-3 PN/DP", "6ES7 516-3AN00-0AB0", PLC.firmwareVersionsS71500_5), 
            new SelectionItem("CPU 1516-3 PN/DP", "6ES7 516-3AN01-0AB0", PLC.firmwareVersionsS71500_1), 
            new SelectionItem("CPU 1517-3 PN/DP", "6ES7 517-3AP00-0AB0", PLC.firmwareVersionsS71500_1),
            new SelectionItem("CPU 1518-4 PN/DP", "6ES7 518-4AP00-0AB0", PLC.firmwareVersionsS71500_1), 
            new SelectionItem("CPU 1511T-1 PN", "6ES7 511-1TK01-0AB0", PLC.firmwareVersionsS71500_3), 
            new SelectionItem("CPU 1515T-2 PN", "6ES7 515-2TM01-0AB0", PLC.firmwareVersionsS71500_3), 
            new SelectionItem("CPU 1516T-3 PN/DP", "6ES7 516-3TN00-0AB0", PLC.firmwareVersionsS71500_2),
            new SelectionItem("CPU 1517T-3 PN/DP", "6ES7 517-3TP00-0AB0", PLC.firmwareVersionsS71500_3), 
            new SelectionItem("CPU 1511F-1 PN", "6ES7 511-1FK01-0AB0", PLC.firmwareVersionsS71500_1), 
            new SelectionItem("CPU 1511F-1 PN", "6ES7 511-1FK02-0AB0", PLC.firmwareVersionsS71500_2), 
            new SelectionItem("CPU 1513F-1 PN", "6ES7 513-1FL01-0AB0", PLC.firmwareVersionsS71500_1),
            new SelectionItem("CPU 1513F-1 PN", "6ES7 513-1FL02-0AB0", PLC.firmwareVersionsS71500_2),
            new SelectionItem("CPU 1515F-2 PN", "6ES7 515-2FM01-0AB0", PLC.firmwareVersionsS71500_1), 
            new SelectionItem("CPU 1516F-3 PN/DP", "6ES7 516-3FN01-0AB0", PLC.firmwareVersionsS71500_1),
            new SelectionItem("CPU 1517F-3 PN/DP", "6ES7 517-3FP00-0AB0", PLC.firmwareVersionsS71500_1),
            new SelectionItem("CPU 1518F-4 PN/DP", "6ES7 518-4FP00-0AB0", PLC.firmwareVersionsS71500_1),
            new SelectionItem("CPU 1511TF-1 PN", "6ES7 511-1UK01-0AB0", PLC.firmwareVersionsS71500_4),
            new SelectionItem("CPU 1515TF-2 PN", "6ES7 515-2UM01-0AB0", PLC.firmwareVersionsS71500_4),
            new SelectionItem("CPU 1516TF-3 PN/DP", "6ES7 516-3UN00-0AB0", PLC.firmwareVersionsS71500_2), 
            new SelectionItem("CPU 1517TF-3 PN/DP", "6ES7 517-3UP00-0AB0", PLC.firmwareVersionsS71500_3)
        };
        #endregion

        #region Functions
        /// <summary>
        /// Copies name and value of each family entry, in list order, into a new ComboBoxItem list.
        /// </summary>
        public static IList<ComboBoxItem> GetPlcTypes()
        {
            IList<ComboBoxItem> plcs = new List<ComboBoxItem>();

            for (int i = 0; i < PLC.plcTypes.Count; i++)
            {
                plcs.Add(new ComboBoxItem(PLC.plcTypes[i].name, PLC.plcTypes[i].value));
            }

            return plcs;
        }

        /// <summary>
        /// Returns the S7-1200 CPUs that have any firmware entry for the release, as "name (order
        /// no)" items whose value is the order number. Every S7-1200 table has entries for both
        /// releases, so either release yields all 19 CPUs.
        /// </summary>
        public static IList<ListBoxItem> GetAvailableS71200Plcs(Versions tiaPortalVersion)
        {
            IList<ListBoxItem> plcs = new List<ListBoxItem>();

            for (int i = 0; i < PLC.s71200.Count; i++)
            {
                // Only the presence of a matching release entry counts. An entry whose version
                // array is empty would still include the CPU.
                if (PLC.s71200[i].firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion) != null)
                    plcs.Add(new ListBoxItem(PLC.s71200[i].GetDescription(), PLC.s71200[i].value));
            }

            return plcs;
        }

        /// <summary>
        /// Works the same way over the 29 S7-1500 CPUs. Under V14SP1 the eight CPUs that use
        /// firmwareVersionsS71500_2 have no entry, so 21 are listed; V15 lists all 29.
        /// </summary>
        public static IList<ListBoxItem> GetAvailableS71500Plcs(Versions tiaPortalVersion)
        {
            IList<ListBoxItem> plcs = new List<ListBoxItem>();

            for (int i = 0; i < PLC.s71500.Count; i++)
            {
                // The CPU is kept when any firmware entry matches the release.
                if (PLC.s71500[i].firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion) != null)
                    plcs.Add(new ListBoxItem(PLC.s71500[i].GetDescription(), PLC.s71500[i].value));
            }

            return plcs;
        }

        /// <summary>
        /// The order number must exist in the S7-1200 catalogue; otherwise FirstOrDefault yields
        /// null and the dereference throws a NullReferenceException. A CPU with no entry for the
        /// release gives an empty list.
        /// </summary>
        public static IList<ComboBoxItem> GetAvailableS71200PlcFirmwareVersionsFromPlcOrderNo(Versions tiaPortalVersion, string orderNo)
        {
            // Builds a new list on every call, so callers may change it freely.
            IList<ComboBoxItem> firmwareVersions = new List<ComboBoxItem>();
            // Matches on value, which holds the order number passed through the SelectionItem base
            // constructor, so the string must be given exactly as the catalogue spells it.
            SelectionItem plcData = PLC.s71200.FirstOrDefault(x => x.value == orderNo);

            // The loop bound re-runs the release lookup on every pass. When no entry exists, ?.
            // and ?? 0 give zero passes. For example, if that CPU's table has no V14SP1 entry, the
            // result is an empty list rather than an exception.
            for (int i = 0; i < (plcData.firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion)?.firmwareVersions.Count ?? 0); i++)
            {
                // The loop body runs only when the release entry exists, so this second lookup
                // cannot return null. With "4.1" the text and the value are both "V4.1".
                string firmwareVersion = "V" + plcData.firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion).firmwareVersions[i];
                firmwareVersions.Add(new ComboBoxItem(firmwareVersion, firmwareVersion));
            }

            return firmwareVersions;
        }

        /// <summary>
        /// The S7-1500 counterpart. The order number must exist in the S7-1500 list, and a CPU with
        /// no entry for the release gives an empty list. For example, 6ES7 511-1CK00-0AB0 under V15
        /// gives V1.8, V2.0, V2.1 and V2.5, but under V14SP1 it gives only the first three.
        /// </summary>
        public static IList<ComboBoxItem> GetAvailableS71500PlcFirmwareVersionsFromPlcOrderNo(Versions tiaPortalVersion, string orderNo)
        {
            IList<ComboBoxItem> firmwareVersions = new List<ComboBoxItem>();
            // Takes the first CPU whose value equals orderNo. An order number that is not in this
            // list leaves plcData null, and the loop bound then throws a NullReferenceException.
            SelectionItem plcData = PLC.s71500.FirstOrDefault(x => x.value == orderNo);

            // As in the S7-1200 method, a release with no entry gives zero passes through the
            // loop.
            for (int i = 0; i < (plcData.firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion)?.firmwareVersions.Count ?? 0); i++)
            {
                // Adds the "V" prefix and uses the same string as both display text and value.
                string firmwareVersion = "V" + plcData.firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion).firmwareVersions[i];
                firmwareVersions.Add(new ComboBoxItem(firmwareVersion, firmwareVersion));
            }

            return firmwareVersions;
        }
        #endregion
    }
}
