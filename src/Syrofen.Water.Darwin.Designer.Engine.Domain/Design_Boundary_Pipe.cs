/*
 * Lists pipe boundary statuses; Open is 0, so an unset status reads as Open.
 */
using Syrofen.Support.Support;
using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Calculations.Support;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    public enum DesignBoundaryPipeStatus
    {
        Closed = 1,
        Open = 0
    };
}
