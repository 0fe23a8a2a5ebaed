/*
 * Numbers the kinds of design target elements; the value 1 has no named member.
 */
namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    public enum DesignTargetElementType
    {
        Tank = 0,
        Pump = 2,
        PressureValve = 3,
        GPV = 4,
        Pipe = 5,
        TCV = 6,
        FCV = 7
    };
}
