/*
 * Defines the two V90 communication choices, numbered from zero.
 */
namespace tiaOpennessLib.Enum
{
    public static class V90
    {
        public enum CommsType
        {
            Profinet = 0,
            PulseTrainOutput = 1
        }
    }
}
