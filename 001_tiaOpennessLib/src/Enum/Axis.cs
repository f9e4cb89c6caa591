/*
 * Groups the axis choices as three enums: axis type, control type and encoder type. Each enum
 * numbers its members from zero.
 */
namespace tiaOpennessLib.Enum
{
    public static class Axis
    {
        public enum AxisType
        {
            Position = 0,
            Speed = 1,
            Synchronous = 2
        }

        public enum ControlType
        {
            TechnologyObject = 0,
            FunctionBlock = 1
        }

        public enum EncoderType
        {
            Incremental = 0,
            Absolute = 1
        }
    }
}
