/*
 * Data holders for catalogue entries. BasicSelectionItem keeps a name and a value and formats them
 * as "name (value)". SelectionItem adds an order number and per-release firmware tables, and
 * S120SelectionItem adds drive data as strings. Both subclasses pass their order number as the
 * base value, so a lookup by value finds entries by order number.
 */
using System.Collections.Generic;
using tiaOpennessLib.Types;

namespace tiaOpennessLib.SelectionData
{
    public class BasicSelectionItem
    {
        #region Variables
        public string name;
        public string value;
        #endregion

        #region Constructors
        public BasicSelectionItem(string Name, string Value)
        {
            this.name = Name;
            this.value = Value;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Neither subclass here overrides this method. A CPU entry with name "CPU 1511-1 PN" and
        /// value "6ES7 511-1AK01-0AB0" renders as "CPU 1511-1 PN (6ES7 511-1AK01-0AB0)".
        /// </summary>
        public virtual string GetDescription() => this.name + " (" + this.value + ")";
        #endregion
    }

    public class S120SelectionItem : BasicSelectionItem
    {
        #region Variables
        public string orderNo { get; set; }
        public string format { get; set; }
        public string type { get; set; }
        public string ratedPower { get; set; }
        public string ratedCurrent { get; set; }
        public string supplyVoltage { get; set; }
        public string cooling { get; set; }
        public bool filter { get; set; } = true;
        #endregion

        #region Constructors
        /// <summary>
        /// The base name is Type rather than a separate name, so descriptions read "type (order
        /// no)". Filter defaults to true, matching the property initializer.
        /// </summary>
        public S120SelectionItem(string Format, string OrderNo, string Type, string RatedPower, string RatedCurrent, string SupplyVoltage, string Cooling, bool Filter = true)
            : base(Type, OrderNo)
        {
            format = Format;
            orderNo = OrderNo;
            type = Type;
            ratedPower = RatedPower;
            ratedCurrent = RatedCurrent;
            supplyVoltage = SupplyVoltage;
            cooling = Cooling;
            filter = Filter;
        }
        #endregion
    }

    public class SelectionItem : BasicSelectionItem
    {
        #region Properties
        public string orderNo { get; set; }
        public IList<FirmwareVersion> firmwareVersions { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Both value and orderNo end up holding OrderNo. The firmware list is stored as the same
        /// reference that is passed in.
        /// </summary>
        public SelectionItem(string Name, string OrderNo, IList<FirmwareVersion> FirmwareVersions)
            : base(Name, OrderNo)
        {
            this.name = Name;
            this.orderNo = OrderNo;
            this.firmwareVersions = FirmwareVersions;
        }
        #endregion
    }
}
