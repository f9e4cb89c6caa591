/*
 * Defines the S120 line module and motor module type choices, each numbered from zero in
 * declaration order.
 */
namespace tiaOpennessLib.Enum
{
    public static class S120
    {
        public enum LineModuleType
        {
            BLM = 0,
            SLM = 1,
            ALM = 2,
        }

        public enum MotorModuleType
        {
            Single  = 0,
            Double  = 1,
        }
    }
}
