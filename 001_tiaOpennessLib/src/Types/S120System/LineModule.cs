/*
 * Describes an S120 line module whose order number drives its other fields: setting orderNo
 * decodes a power rating and a line module type from fixed positions, sets the DRIVE-CLiQ flag and
 * rebuilds description. Setting type works the other way round, rewriting the type digit at
 * position 8 of the order number, which then re-decodes it. The change checks on both sides stop
 * the two setters from calling each other again.
 */
using System;
using System.Text;

namespace tiaOpennessLib.Types.S120System
{
    public class LineModule: S120DeviceItem
    {
        private string _orderNo;
        /// <summary>
        /// True when the decoded rating is 0 or at least 16; DecodeOrderNumber recomputes it on
        /// every order number set.
        /// </summary>
        public bool driveCliq = true;
        public int powerRating = 0;
        private tiaOpennessLib.Enum.S120.LineModuleType _type = tiaOpennessLib.Enum.S120.LineModuleType.SLM;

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

        public tiaOpennessLib.Enum.S120.LineModuleType type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;

                // An order number shorter than 9 characters has no type digit to rewrite.
                if (orderNo.Length < 9)
                    return;
                // Setting type ALM on a number with '6' at position 8 puts '7' there, and any type
                // without its own case writes '6'.
                StringBuilder newOrderNo = new StringBuilder(orderNo);

                switch (_type)
                {
                    case tiaOpennessLib.Enum.S120.LineModuleType.BLM:
                        newOrderNo[8] = '1';
                        break;
                    case tiaOpennessLib.Enum.S120.LineModuleType.SLM:
                        newOrderNo[8] = '6';
                        break;
                    case tiaOpennessLib.Enum.S120.LineModuleType.ALM:
                        newOrderNo[8] = '7';
                        break;
                    default:
                        newOrderNo[8] = '6';
                        break;
                }

                // The order number is reassigned only when the digit changed; that assignment
                // re-decodes and finds the type already equal, so the setters do not loop.
                if (newOrderNo.ToString() != orderNo)
                    orderNo = newOrderNo.ToString();
            }
        }

        public LineModule():base()
        {
            name = "";
            // The default number decodes to rating 0 and type SLM, so description starts as "SLM
            // (" followed by the order number and ")".
            orderNo = "6SL3x3x-6xxxx-xxxx";
        }

        public void UpdateDescription()
        {
            string output = string.Empty;
            string powerRatingStr = string.Empty;

            if (powerRating > 0)
                powerRatingStr = powerRating + "kW ";

            // Traced: rating 16 gives "16kW SLM (order number)", rating 5 clears driveCliq and
            // gives "N/A", and rating -1 also clears driveCliq and gives "invalid part number".
            if (driveCliq)
                output = powerRatingStr + type + " (" + orderNo + ")";
            else if (powerRating < 0 || string.IsNullOrEmpty(orderNo))
                output = "invalid part number";
            else
                output = "N/A";

            if (output != description)
                description = output;
        }

        public void DecodeOrderNumber()
        {
            // Characters 11 to 14 carry the rating code, so "21-6" gives 16 and any unknown code
            // gives -1.
            int newPowerRating = 0;
            // Note: the power rating is in Kilowatts (kW). A number too short to hold the code is
            // padded, so it decodes as an invalid part number.
            switch (orderNo.PadRight(15).Substring(11, 4))
            {
                case "xx-x":
                    newPowerRating = 0;
                    break;
                case "15-0":
                    newPowerRating = 5;
                    break;
                case "21-0":
                    newPowerRating = 10;
                    break;
                case "21-6":
                    newPowerRating = 16;
                    break;
                case "22-0":
                    newPowerRating = 20;
                    break;
                case "23-6":
                    newPowerRating = 36;
                    break;
                case "24-0":
                    newPowerRating = 40;
                    break;
                case "25-5":
                    newPowerRating = 55;
                    break;
                case "28-0":
                    newPowerRating = 80;
                    break;
                case "31-0":
                    newPowerRating = 100;
                    break;
                case "31-2":
                    newPowerRating = 120;
                    break;
                default:
                    newPowerRating = -1;
                    break;
            }

            if (newPowerRating != powerRating)
                powerRating = newPowerRating;

            tiaOpennessLib.Enum.S120.LineModuleType newType;
            // Character 8 selects the type: '1' gives BLM, '6' SLM, '7' ALM and anything else SLM.
            // Type is set only when it differs; for an unknown digit that set writes '6' into the
            // number, and the re-decode then finds SLM already set.
            switch (orderNo.PadRight(15).Substring(8, 1))
            {
                case "1":
                    newType = tiaOpennessLib.Enum.S120.LineModuleType.BLM;
                    break;
                case "6":
                    newType = tiaOpennessLib.Enum.S120.LineModuleType.SLM;
                    break;
                case "7":
                    newType = tiaOpennessLib.Enum.S120.LineModuleType.ALM;
                    break;
                default:
                    newType = tiaOpennessLib.Enum.S120.LineModuleType.SLM;
                    break;
            }
            if (newType != type)
                type = newType;
            // Decided from the rating just decoded, so 10 gives false and 20 gives true.
            driveCliq = (powerRating == 0 || powerRating >= 16);
            UpdateDescription();
        }
    }
}
