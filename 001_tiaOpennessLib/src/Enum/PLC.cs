/*
 * Lists the two PLC families. SelectionData.PLC stores their ToString names as values.
 */
namespace tiaOpennessLib.Enum
{
    public static class PLC
    {
        public enum PLCType
        {
            S71200 = 0,
            S71500 = 1
        }
    }
}
