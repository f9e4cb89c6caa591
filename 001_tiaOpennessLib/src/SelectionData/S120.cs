/*
 * Holds fixed catalogues of S120 control units, line modules and single and double motor modules,
 * and turns them into lists for selection controls. The firmware lookup picks the control unit's
 * entry for the given tool version and puts a V in front of each number. The module getters return
 * fresh copies with the filter flag set. FilterAvailableLineModuleSelections then sets that flag
 * on such a list so that only rows of the chosen line module type stay marked. All tables are
 * static and shared by every caller.
 */
using MVVMLib.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static tiaOpennessLib.Enum.TIA;
using tiaOpennessLib.Types;

namespace tiaOpennessLib.SelectionData
{
    public static class S120
    {
        /// <summary>
        /// Firmware numbers per tool version, stored without the leading V; only V15 has an entry,
        /// so the CU320-2 PN offers nothing for V14SP1.
        /// </summary>
        private static IList<FirmwareVersion> controlUnitfirmwareVersions = new List<FirmwareVersion>
        {
            new FirmwareVersion(Versions.V15, new string[3] {  "4.8", "5.1", "5.1.1" })
        };
        /// <summary>
        /// The CU320-2 PN is the one control unit listed, and it uses controlUnitfirmwareVersions
        /// as its firmware table.
        /// </summary>
        public static readonly IList<SelectionItem> controlUnits = new List<SelectionItem>
        {
            new SelectionItem("CU320-2 PN", "6SL3040-1MA01-0Axx", controlUnitfirmwareVersions)
        };



        /// <summary>
        /// Builds one combo entry per firmware number that the unit has for the given tool version,
        /// with the same string as text and value.
        /// </summary>
        public static IList<ComboBoxItem> GetAvailableControlUnitFirmwareVersionsFromControlUnit(Versions tiaPortalVersion, SelectionItem controlUnit)
        {
            IList<ComboBoxItem> list = new List<ComboBoxItem>();
            // A unit with no firmware for the tool version, for example V14SP1 with the table
            // above, gives an empty list.
            for (int i = 0; i < (controlUnit.firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion)?.firmwareVersions.Count ?? 0); i++)
            {
                // The lookup runs again on every pass, and the added V turns "4.8" into "V4.8",
                // the same form the V90 table stores its versions in.
                var firmwareVersion = "V" + controlUnit.firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion).firmwareVersions[i];
                list.Add(new ComboBoxItem(firmwareVersion, firmwareVersion));
            }
            return list;
        }

        /// <summary>
        /// Display names paired with enum member names as values, for example ("Smart Line Module",
        /// "SLM").
        /// </summary>
        private static IList<BasicSelectionItem> lineModuleTypes = new List<BasicSelectionItem>
        {
            new BasicSelectionItem("Active Line Module", tiaOpennessLib.Enum.S120.LineModuleType.ALM.ToString()),
            new BasicSelectionItem("Smart Line Module", tiaOpennessLib.Enum.S120.LineModuleType.SLM.ToString()),
            new BasicSelectionItem("Basic Line Module", tiaOpennessLib.Enum.S120.LineModuleType.BLM.ToString())
        };

        /// <summary>
        /// Row fields are format, order number, type, rated power, rated current, supply voltage,
        /// cooling and filter, in that order. The type text must equal the strings
        /// FilterAvailableLineModuleSelections compares against, or the row is never marked. Only
        /// the Smart rows start with filter true, which matches that method's default type.
        /// </summary>
        private static IList<S120SelectionItem> lineModules = new List<S120SelectionItem>
        {
            new S120SelectionItem("Booksize", "6SL3130-7TE21-6Axx", "Active Line Module", "16 kW", "27 Arms", "380 ... 480 V 3 AC", "internal air cooling", false),
            new S120SelectionItem("Booksize", "6SL3130-7TE23-6Axx", "Active Line Module", "36 kW", "60 Arms", "380 ... 480 V 3 AC", "internal air cooling", false),
            new S120SelectionItem("Booksize", "6SL3130-7TE25-5Axx", "Active Line Module", "55 kW", "92 Arms", "380 ... 480 V 3 AC", "internal air cooling", false),
            new S120SelectionItem("Booksize", "6SL3130-6TE21-6Axx", "Smart Line Module", "16 kW", "27 Arms", "380 ... 480 V 3 AC", "internal air cooling", true),
            new S120SelectionItem("Booksize", "6SL3130-6TE23-6Axx", "Smart Line Module", "36 kW", "60 Arms", "380 ... 480 V 3 AC", "internal air cooling", true),
            new S120SelectionItem("Booksize", "6SL3130-6TE25-5Axx", "Smart Line Module", "55 kW", "92 Arms", "380 ... 480 V 3 AC", "internal air cooling", true),
            new S120SelectionItem("Booksize", "6SL3130-1TE22-0Axx", "Basic Line Module", "20 kW", "33 Arms", "380 ... 480 V 3 AC", "internal air cooling", false),
            new S120SelectionItem("Booksize", "6SL3130-1TE24-0Axx", "Basic Line Module", "40 kW", "67 Arms", "380 ... 480 V 3 AC", "internal air cooling", false),
            new S120SelectionItem("Booksize", "6SL3130-1TE31-0Axx", "Basic Line Module", "100 kW", "167 Arms", "380 ... 480 V 3 AC", "internal air cooling", false)
        };

        /// <summary>
        /// Maps each line module type to a combo entry in table order: Active, Smart, Basic.
        /// </summary>
        public static IList<ComboBoxItem> GetAvailableLineModuleTypes()
        {
            IList<ComboBoxItem> list = new List<ComboBoxItem>();
            for (int i = 0; i < lineModuleTypes.Count; i++)
            {
                list.Add(new ComboBoxItem(lineModuleTypes[i].name, lineModuleTypes[i].value));
            }
            return list;
        }

        /// <summary>
        /// Returns new items copied field by field, so a caller can change filter without touching
        /// the static table; every copy starts with filter true, whatever flag the table row has.
        /// </summary>
        public static IList<S120SelectionItem> GetAvailableLineModuleSelections()
        {
            IList<S120SelectionItem> list = new List<S120SelectionItem>();
            for (int i = 0; i < lineModules.Count; i++)
            {
                list.Add(new S120SelectionItem(lineModules[i].format, lineModules[i].orderNo, lineModules[i].type, lineModules[i].ratedPower, lineModules[i].ratedCurrent, lineModules[i].supplyVoltage, lineModules[i].cooling, true));
            }
            return list;
        }

        /// <summary>
        /// Marks the list in place and returns the same list: each item whose type text matches the
        /// chosen type gets filter true, and every other item gets false. Leaving out the argument,
        /// or passing an unlisted enum value, selects Smart Line Module. For example, BLM marks the
        /// three Basic rows (20, 40 and 100 kW) and clears the other six. An empty list comes back
        /// unchanged.
        /// </summary>
        public static IList<S120SelectionItem> FilterAvailableLineModuleSelections(IList<S120SelectionItem> selections, Enum.S120.LineModuleType lineModuleType = Enum.S120.LineModuleType.SLM)
        {
            for (int i = 0; i < selections.Count; i++)
            {
                string value;
                // The switch depends only on lineModuleType, so it yields the same text on every
                // pass.
                switch (lineModuleType) {
                    case Enum.S120.LineModuleType.BLM:
                        value = "Basic Line Module";
                        break;
                    case Enum.S120.LineModuleType.SLM:
                        value = "Smart Line Module";
                        break;
                    case Enum.S120.LineModuleType.ALM:
                        value = "Active Line Module";
                        break;
                    default:
                        value = "Smart Line Module";
                        break;
                }
                // Exact, case-sensitive string comparison against the type text.
                if (selections[i].type == value){ selections[i].filter = true; }else{ selections[i].filter = false;}
            }
            return selections;
        }

        /// <summary>
        /// The single and double tables differ only in their order numbers, and each one starts
        /// with a row whose rating strings are empty.
        /// </summary>
        private static IList<S120SelectionItem> singleMotorModules = new List<S120SelectionItem>
        {
            new S120SelectionItem("Booksize", "6SL3x2x-1xxxx-xxxx", "SERVO", "", "", "","", true),
            new S120SelectionItem("Booksize", "6SL3120-1TE13-0Axx", "SERVO", "1.6 kW", "3 Arms", "510 ... 620 VDC", "internal air cooling", true),
            new S120SelectionItem("Booksize", "6SL3120-1TE15-0Axx", "SERVO", "2.7 kW", "5 Arms", "510 ... 620 VDC", "internal air cooling", true),
            new S120SelectionItem("Booksize", "6SL3120-1TE21-0Axx", "SERVO", "4.8 kW", "9 Arms", "510 ... 620 VDC", "internal air cooling", true)
        };

        private static IList<S120SelectionItem> doubleMotorModules = new List<S120SelectionItem>
        {
            new S120SelectionItem("Booksize", "6SL3x2x-2xxxx-xxxx", "SERVO", "", "", "","", true),
            new S120SelectionItem("Booksize", "6SL3120-2TE13-0Axx", "SERVO", "1.6 kW", "3 Arms", "510 ... 620 VDC", "internal air cooling", true),
            new S120SelectionItem("Booksize", "6SL3120-2TE15-0Axx", "SERVO", "2.7 kW", "5 Arms", "510 ... 620 VDC", "internal air cooling", true),
            new S120SelectionItem("Booksize", "6SL3120-2TE21-0Axx", "SERVO", "4.8 kW", "9 Arms", "510 ... 620 VDC", "internal air cooling", true)
        };

        /// <summary>
        /// Fresh copies with filter true, in table order, built the same way as in
        /// GetAvailableLineModuleSelections.
        /// </summary>
        public static IList<S120SelectionItem> GetAvailableSingleMotorModuleSelections()
        {
            IList<S120SelectionItem> list = new List<S120SelectionItem>();
            for (int i = 0; i < singleMotorModules.Count; i++)
            {
                list.Add(new S120SelectionItem(singleMotorModules[i].format, singleMotorModules[i].orderNo, singleMotorModules[i].type, singleMotorModules[i].ratedPower, singleMotorModules[i].ratedCurrent, singleMotorModules[i].supplyVoltage, singleMotorModules[i].cooling, true));
            }
            return list;
        }

        /// <summary>
        /// Copies the double table the same way as the single motor module getter.
        /// </summary>
        public static IList<S120SelectionItem> GetAvailableDoubleMotorModuleSelections()
        {
            IList<S120SelectionItem> list = new List<S120SelectionItem>();
            for (int i = 0; i < doubleMotorModules.Count; i++)
            {
                list.Add(new S120SelectionItem(doubleMotorModules[i].format, doubleMotorModules[i].orderNo, doubleMotorModules[i].type, doubleMotorModules[i].ratedPower, doubleMotorModules[i].ratedCurrent, doubleMotorModules[i].supplyVoltage, doubleMotorModules[i].cooling, true));
            }
            return list;
        }
    }
}
