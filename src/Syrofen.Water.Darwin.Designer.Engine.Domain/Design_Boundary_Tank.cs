namespace Syrofen.Water.Darwin.Designer.Engine.Domain
{
    /// <summary>
    /// HGL is 0, so an unset attribute type defaults to HGL.
    /// </summary>
    public enum DesignBoundaryTankAttributeType
    {
        /// <summary>
        /// Indicates that the elevation will be interpreted as water level.
        /// </summary>
        HGL=0,
        /// <summary>
        /// Indicates that the elevation will be interpreted as
        /// water surface level.
        /// </summary>
        Level = 1
    };
}
