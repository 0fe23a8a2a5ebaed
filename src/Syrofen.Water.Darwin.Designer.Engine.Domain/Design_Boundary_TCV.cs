using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Calculations.Support;
using Syrofen.Support.Support;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    public enum DesignBoundaryTcvAttributeType
    {
        /// <summary>
        /// A numeric valued attribute representing an existing TCV's setting (resistance coefficient)
        /// </summary>
        Setting,

        /// <summary>
        /// An enum valued attribute that indicates whether the TCV may be considered
        /// <see cref="DesignBoundaryTcvStatus.Closed" /> or <see cref="DesignBoundaryTcvStatus.Inactive" />
        /// </summary>
        Status
    };

    /// <summary>
    /// As with the FCV, Closed is 0, so a default TCV status is Closed rather than Inactive.
    /// </summary>
    public enum DesignBoundaryTcvStatus
    {
        Closed = 0,
        Inactive = 1
    };
}
