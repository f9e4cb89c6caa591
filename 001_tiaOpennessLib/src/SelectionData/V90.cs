/*
 * Defines a selection item for V90 drives and a static catalogue of them, along with their
 * firmware, device types and axis control types. These are turned into list and combo entries.
 * Every drive row shares one firmware table keyed by tool version, so both the drive list and the
 * firmware list for a tool version come from that table. The drive list uses the order number as
 * each entry's value, and the firmware lookup takes an order number to find its row. Axis control
 * types are narrowed by device type.
 */
using MVVMLib.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static tiaOpennessLib.Enum.TIA;
using static tiaOpennessLib.Enum.V90;
using tiaOpennessLib.Types;

namespace tiaOpennessLib.SelectionData
{
    /// <summary>
    /// The order number goes to the base constructor as well as to orderNo; the firmware lookup
    /// below finds a row by comparing its value with an order number.
    /// </summary>
    public class V90SelectionItem : SelectionItem
    {
        public string type { get; set; }
        public string supply { get; set; }
        public string supplyVoltage { get; set; }
        public string ratedPower { get; set; }
        /// <summary>
        /// Starts as true, but the constructor always overwrites it with Filter.
        /// </summary>
        public bool filter { get; set; } = true;

        public V90SelectionItem(string OrderNo, string Type, string Supply, string SupplyVoltage, string RatedPower, bool Filter, IList<FirmwareVersion> FirmwareVersions) : base(Type, OrderNo, FirmwareVersions)
        {
            orderNo = OrderNo;
            type = Type;
            supply = Supply;
            supplyVoltage = SupplyVoltage;
            ratedPower = RatedPower;
            filter = Filter;
        }
        /// <summary>
        /// Builds the list text; for example, the first catalogue row gives "V90 PN, 1AC/3AC
        /// 200V-240V, 0.1kW".
        /// </summary>
        public override string GetDescription()
        {
           return "V90 " + type + ", " + supply + " " + supplyVoltage + ", " + ratedPower;
        }
    }
    public static class V90
    {
        /// <summary>
        /// These version strings already carry the V, so they are shown as stored; V15 lists four
        /// versions and V14SP1 lists two.
        /// </summary>
        private static IList<FirmwareVersion> firmwareVersions = new List<FirmwareVersion>
        {
            new FirmwareVersion(Versions.V14SP1, new string[2] {  "V1.0", "V1.1" }),
            new FirmwareVersion(Versions.V15, new string[4] {  "V1.0", "V1.1", "V1.2", "V1.3" })
        };

        private static IList<BasicSelectionItem> deviceTypes = new List<BasicSelectionItem>
        {
            new BasicSelectionItem("Profinet", CommsType.Profinet.ToString())
        };

        /// <summary>
        /// Display text paired with the ControlType member name as value; the filtered getter
        /// compares against that name.
        /// </summary>
        private static IList<BasicSelectionItem> axisControlTypes = new List<BasicSelectionItem>
        {
            new BasicSelectionItem("Function Block", Enum.Axis.ControlType.FunctionBlock.ToString()),
            new BasicSelectionItem("Technology Object", Enum.Axis.ControlType.TechnologyObject.ToString())
        };

        /// <summary>
        /// Every order number has a space after 6SL3, and lookups match order numbers exactly, so a
        /// number written without that space finds no row.
        /// </summary>
        private static IList<V90SelectionItem> selections = new List<V90SelectionItem>
        {
            new V90SelectionItem("6SL3 210-5FB10-1UF0", "PN", "1AC/3AC", "200V-240V", "0.1kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FB10-2UF0", "PN", "1AC/3AC", "200V-240V", "0.2kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FB10-4UF1", "PN", "1AC/3AC", "200V-240V", "0.4kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FB10-8UF0", "PN", "1AC/3AC", "200V-240V", "0.75kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FB11-0UF1", "PN", "3AC", "200V-240V", "1kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FB11-5UF0", "PN", "3AC", "200V-240V", "1.5kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FB12-0UF0", "PN", "3AC", "200V-240V", "2kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FE10-4UF0", "PN", "3AC", "380V-480V", "0.4kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FE10-8UF0", "PN", "3AC", "380V-480V", "0.75kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FE11-0UF0", "PN", "3AC", "380V-480V", "1kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FE11-5UF0", "PN", "3AC", "380V-480V", "1.5kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FE12-0UF0", "PN", "3AC", "380V-480V", "2kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FE13-5UF0", "PN", "3AC", "380V-480V", "3.5kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FE15-0UF0", "PN", "3AC", "380V-480V", "5kW", true, firmwareVersions),
            new V90SelectionItem("6SL3 210-5FE17-0UF0", "PN", "3AC", "380V-480V", "7kW", true, firmwareVersions)
        };

        public static IList<ComboBoxItem> GetDeviceTypes()
        {
            IList<ComboBoxItem> list = new List<ComboBoxItem>();
            for(int i=0; i < deviceTypes.Count; i++)
            {
                list.Add(new ComboBoxItem(deviceTypes[i].name, deviceTypes[i].value));
            }
            return list;
        }

        public static IList<ComboBoxItem> GetAxisControlTypes()
        {
            IList<ComboBoxItem> list = new List<ComboBoxItem>();
            for (int i = 0; i < axisControlTypes.Count; i++)
            {
                list.Add(new ComboBoxItem(axisControlTypes[i].name, axisControlTypes[i].value));
            }
            return list;
        }

        /// <summary>
        /// For PulseTrainOutput the Technology Object entry is skipped, which leaves only Function
        /// Block; any other device type gets both entries in table order.
        /// </summary>
        public static IList<ComboBoxItem> GetAxisControlTypesFilteredByDeviceType(Enum.V90.CommsType deviceType)
        {
            IList<ComboBoxItem> list = new List<ComboBoxItem>();
            for (int i = 0; i < axisControlTypes.Count; i++)
            {
                if(deviceType == CommsType.PulseTrainOutput)
                {
                    if (axisControlTypes[i].value == Enum.Axis.ControlType.TechnologyObject.ToString()) { continue; }    
                }
                list.Add(new ComboBoxItem(axisControlTypes[i].name, axisControlTypes[i].value));
            }
            return list;
        }

        /// <summary>
        /// A drive is listed only if its firmware table has an entry for the tool version. All rows
        /// share one table that covers V14SP1 and V15, so either version lists all 15 drives. Each
        /// entry's text comes from GetDescription and its value is the order number.
        /// </summary>
        public static IList<ListBoxItem> GetAvailableV90Selections(Versions tiaPortalVersion)
        {
            IList<ListBoxItem> list = new List<ListBoxItem>();
            for(int i=0; i < selections.Count; i ++)
            {
                if (selections[i].firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion) != null)
                {
                    list.Add(new ListBoxItem(selections[i].GetDescription(), selections[i].orderNo));
                }
            }
            return list;
        }

        /// <summary>
        /// Finds the drive by order number and then its firmware for the tool version, giving one
        /// combo entry per string with equal text and value; for example, V15 gives V1.0 to V1.3.
        /// An unknown order number or tool version makes a lookup return null, and the next access
        /// on it throws.
        /// </summary>
        public static IList<ComboBoxItem> GetAvailableV90FirmwareVersionsFromV90OrderNo(Versions tiaPortalVersion, string orderNo)
        {
            IList<ComboBoxItem> list = new List<ComboBoxItem>();
            for (int i = 0; i < selections.FirstOrDefault(x=> x.value == orderNo).firmwareVersions.FirstOrDefault(x=>x.tiaPortalVersion == tiaPortalVersion).firmwareVersions.Count; i++)
            {
                // Both lookups run again on every pass and give the same row each time.
                string firmwareVersion = selections.FirstOrDefault(x => x.value == orderNo).firmwareVersions.FirstOrDefault(x => x.tiaPortalVersion == tiaPortalVersion).firmwareVersions[i];
                list.Add(new ComboBoxItem(firmwareVersion, firmwareVersion));
            }
            return list;
        }
    }
}
