/*
 * Lists the supported tool versions and converts them to combo entries whose text is the display
 * name and whose value is the enum member name, for example ("V14 SP1", "V14SP1").
 */
using MVVMLib.Models;
using System.Collections.Generic;
using static tiaOpennessLib.Enum.TIA;

namespace tiaOpennessLib.SelectionData
{
    public static class TIA
    {
        /// <summary>
        /// Public and mutable, so an entry added here appears in the output of GetVersions.
        /// </summary>
        public static IList<BasicSelectionItem> versions = new List<BasicSelectionItem>
        {
            new BasicSelectionItem("V14 SP1", Versions.V14SP1.ToString()),
            new BasicSelectionItem("V15", Versions.V15.ToString())
        };

        public static IList<ComboBoxItem> GetVersions()
        {
            IList<ComboBoxItem> list = new List<ComboBoxItem>();
            for (int i = 0; i < versions.Count; i++)
            {
                list.Add(new ComboBoxItem(versions[i].name, versions[i].value));
            }
            return list;
        }

       
    }
}
