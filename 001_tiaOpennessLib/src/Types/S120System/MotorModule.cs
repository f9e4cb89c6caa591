/*
 * Describes an S120 motor module whose 18-character order number decodes into a current rating and
 * a description, with the digit at position 8 telling single from double modules. Setting orderNo
 * decodes it and rebuilds description; setting type rewrites that digit when the number has 18
 * characters, which in turn re-decodes it. Unlike LineModule, decoding never sets type from the
 * number, so type changes only through its own setter.
 */
using System;
using System.Linq;
using System.Text;

namespace tiaOpennessLib.Types.S120System
{
    public class MotorModule: S120DeviceItem
    {
        private string _orderNo;
        /// <summary>
        /// Amperes per axis: 0 for the "xx-x" code, and -1 for an unknown code or for a number that
        /// is not 18 characters long.
        /// </summary>
        private int currentRating = 0;
        private tiaOpennessLib.Enum.S120.MotorModuleType _type = tiaOpennessLib.Enum.S120.MotorModuleType.Single;

        public override string version { get; set; }
        public override string orderNo
        {
            get
            {
                return _orderNo;
            }
            set
            {
                _orderNo = value;
                DecodeOrderNumber();
            }
        }

        public tiaOpennessLib.Enum.S120.MotorModuleType type
        {
            get
            {
                return _type;
            }
            set
            { 
                _type = value;

                // orderNo must already be set, since its Length is read; on a number of any other
                // length only the type changes and the number is left alone.
                if (orderNo.Length == 18) // 18 characters in orderNo
                {
                    StringBuilder newOrderNo = new StringBuilder(orderNo);
                    switch (_type)
                    {
                        case tiaOpennessLib.Enum.S120.MotorModuleType.Single:
                            newOrderNo[8] = '1';
                            break;
                        case tiaOpennessLib.Enum.S120.MotorModuleType.Double:
                            newOrderNo[8] = '2';
                            break;
                        default:
                            newOrderNo[8] = '2';
                            break;
                    }
                    // Reassigning only on a change avoids a needless re-decode, and the re-decode
                    // does not touch type, so there is no loop.
                    if (newOrderNo.ToString() != orderNo)
                        orderNo = newOrderNo.ToString();
                }
            }
        }

        public void UpdateDescription()
        {
            string output = string.Empty;
            string ratings = string.Empty;

            // A double module with rating 9 gets "9A/9A " in front, while a rating of 0 or -1 adds
            // nothing.
            if (currentRating > 0)
            {
                if (type == tiaOpennessLib.Enum.S120.MotorModuleType.Single)
                    ratings = currentRating + "A ";
                else if (type == tiaOpennessLib.Enum.S120.MotorModuleType.Double)
                    ratings = currentRating + "A/" + currentRating + "A ";
            }
            // The type name gets its first letter upper-cased, giving "9A Single Motor Module
            // (order number)"; the check below replaces all of it with "invalid part number" for a
            // negative rating or an empty order number.
            output = ratings + type.ToString().First().ToString().ToUpper() + type.ToString().Substring(1) + " Motor Module (" + orderNo + ")";
            if (currentRating < 0 || string.IsNullOrEmpty(type.ToString()) || string.IsNullOrEmpty(orderNo))
                output = "invalid part number";
            if (output != description)
                description = output;
        }

        public void DecodeOrderNumber()
        {
            // Note: the current rating is in Amperes (A)
            if (orderNo.Length == 18) // 18 characters in orderNo
            {
                // Characters 11 to 14 hold the rating code, so "21-8" gives 18.
                switch (orderNo.Substring(11, 4))
                {
                    case "xx-x":
                        currentRating = 0;
                        break;
                    case "13-0":
                        currentRating = 3;
                        break;
                    case "15-0":
                        currentRating = 5;
                        break;
                    case "21-0":
                        currentRating = 9;
                        break;
                    case "21-8":
                        currentRating = 18;
                        break;
                    case "23-0":
                        currentRating = 30;
                        break;
                    case "24-5":
                        currentRating = 45;
                        break;
                    case "26-0":
                        currentRating = 60;
                        break;
                    case "28-5":
                        currentRating = 85;
                        break;
                    case "31-3":
                        currentRating = 132;
                        break;
                    case "32-0":
                        currentRating = 200;
                        break;
                    default:
                        currentRating = -1;
                        break;
                }
            }
            else // any other length is an invalid part number
                currentRating = -1;
            UpdateDescription();
        }
    }    
}
