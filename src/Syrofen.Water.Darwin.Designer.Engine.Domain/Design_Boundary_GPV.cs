/*
 * Lists the statuses a GPV boundary can take; Closed is 1 and Active is 0, so the default is
 * Active.
 */
using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Calculations.Support;
using Syrofen.Support.Support;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    public enum DesignBoundaryGpvStatus
    {
        Closed = 1,
        Active = 0
    };
}
