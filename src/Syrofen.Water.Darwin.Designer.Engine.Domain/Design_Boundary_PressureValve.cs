using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Support.Support;
using Syrofen.Calculations.Support;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    /// <summary>
    /// Setting is implicitly 0 and Status explicitly 6; values 1 to 5 name no member.
    /// </summary>
    public enum DesignBoundaryPressureValveAttributeType
    {
        /// <summary>
        /// A numeric valued attribute representing an existing PRV,PSV,PBV's setting (value).
        /// </summary>
        Setting,

        /// <summary>
        /// An enum valued attribute that may be assigned to either
        /// <see cref="DesignBoundaryPressureValveStatus.Inactive"/> or
        /// <see cref="DesignBoundaryPressureValveStatus.Closed"/>
        /// </summary>
        Status = 6
    };

    /// <summary>
    /// Inactive is 0, so a default status is Inactive.
    /// </summary>
    public enum DesignBoundaryPressureValveStatus
    {
        Inactive = 0,
        Closed = 1
    };
}
