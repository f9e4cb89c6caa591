/*
 * Holds the fixed axis-type and encoder-type choices as name/value pairs and turns them into
 * list-box or combo-box item lists for a user interface. Each value is the ToString name of the
 * matching enum member, so a selected value can be parsed back into that enum. The static lists
 * are only read, and every getter builds a new list of new items on each call.
 */
using System;
using System.Collections.Generic;
using MVVMLib.Models;

namespace tiaOpennessLib.SelectionData
{
    public static class Axis
    {
        /// <summary>
        /// Display order here is the order the items appear in every list built from it.
        /// </summary>
        static IList<BasicSelectionItem> axisTypes = new List<BasicSelectionItem>()
        {
            new BasicSelectionItem("Speed Axis", tiaOpennessLib.Enum.Axis.AxisType.Speed.ToString()),
            new BasicSelectionItem("Positioning Axis", tiaOpennessLib.Enum.Axis.AxisType.Position.ToString()),
            new BasicSelectionItem("Synchronous (Slave) Axis", tiaOpennessLib.Enum.Axis.AxisType.Synchronous.ToString())
        };

        static IList<BasicSelectionItem> encoderTypes = new List<BasicSelectionItem>()
        {
            new BasicSelectionItem("Incremental", tiaOpennessLib.Enum.Axis.EncoderType.Incremental.ToString()),
            new BasicSelectionItem("Absolute", tiaOpennessLib.Enum.Axis.EncoderType.Absolute.ToString())
        };

        public static IList<ListBoxItem> GetAxisTypes()
        {
            IList<ListBoxItem> axisTypeListBoxItemList = new List<ListBoxItem>();
            for (int i = 0; i < axisTypes.Count; i++)
            {
                axisTypeListBoxItemList.Add(new ListBoxItem(axisTypes[i].name, axisTypes[i].value));
            }

            return axisTypeListBoxItemList;
        }

        public static IList<ComboBoxItem> GetAxisTypesFilteredByControlType(tiaOpennessLib.Enum.Axis.ControlType controlType)
        {
            IList<ComboBoxItem> axisTypeComboBoxItemList = new List<ComboBoxItem>();
            for (int i = 0; i < axisTypes.Count; i++)
            {
                // Drops only the synchronous axis, and only for the function-block control type:
                // FunctionBlock yields Speed and Positioning, and any other control type yields
                // all three.
                if (controlType != tiaOpennessLib.Enum.Axis.ControlType.FunctionBlock || axisTypes[i].value != tiaOpennessLib.Enum.Axis.AxisType.Synchronous.ToString())
                    axisTypeComboBoxItemList.Add(new ComboBoxItem(axisTypes[i].name, axisTypes[i].value));
            }

            return axisTypeComboBoxItemList;
        }

        public static IList<ComboBoxItem> GetEncoderTypes()
        {
            IList<ComboBoxItem> encoderTypeComboBoxItemList = new List<ComboBoxItem>();
            for (int i = 0; i < encoderTypes.Count; i++)
            {
                encoderTypeComboBoxItemList.Add(new ComboBoxItem(encoderTypes[i].name, encoderTypes[i].value));
            }
            return encoderTypeComboBoxItemList;
        }
    }
}
