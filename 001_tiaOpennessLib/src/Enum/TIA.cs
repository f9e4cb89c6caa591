/*
 * Lists the releases that key each CPU's firmware tables in SelectionData.PLC.
 */
namespace tiaOpennessLib.Enum
{
    public static class TIA
    {
        public enum Versions
        {
            V14SP1 = 0,
            V15 = 1
        }
    }
}
