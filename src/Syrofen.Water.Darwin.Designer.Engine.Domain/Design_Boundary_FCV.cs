using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Calculations.Support;
using Syrofen.Support.Support;

namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    public enum DesignBoundaryFcvAttributeType
    {
        /// <summary>
        /// A numeric valued attribute representing an existing FCV's setting (value).
        /// </summary>
        Setting,

        /// <summary>
        /// An enum valued that may be assigned to either <see cref="DesignBoundaryFcvStatus.Inactive"/>
        /// or <see cref="DesignBoundaryFcvStatus.Closed"/>
        /// </summary>
        Status
    };

    /// <summary>
    /// Unlike the GPV, pipe and pressure valve status enums, Closed is 0 here, so
    /// default(DesignBoundaryFcvStatus) is Closed.
    /// </summary>
    public enum DesignBoundaryFcvStatus
    {
        Closed = 0,
        Inactive = 1
    };
}
