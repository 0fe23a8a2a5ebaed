using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Calculations.Support;
using Syrofen.Support.Support;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    /// <summary>
    /// Setting is 0 and Status 1 implicitly; inserting a member before Status shifts its value.
    /// </summary>
    public enum DesignBoundaryPumpAttributeType
    {
        /// <summary>
        /// A numeric valued attribute representing an existing pump's setting.
        /// For fixed speed pumps, the setting represents a flow (cfs or m^3/s).
        /// For variable speed pumps, the setting represents the ratio of pump
        /// speed to base speed.
        /// </summary>
        Setting,

        /// <summary>
        /// An enum valued attribute that may be assigned to either
        /// <see cref="DesignBoundaryPumpStatus.On"/> or
        /// <see cref="DesignBoundaryPumpStatus.Off"/>
        /// </summary>
        Status
    };

    /// <summary>
    /// On is 0, so the default pump status is On.
    /// </summary>
    public enum DesignBoundaryPumpStatus
    {
        On = 0,
        Off = 1
    };
}
