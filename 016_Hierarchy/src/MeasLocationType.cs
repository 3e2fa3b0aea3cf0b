namespace Hierarchy
{
    /// <summary>
    /// The kind of a measurement location, stored in the Type column of MeasurementLocations.
    /// Rows made before the column existed are general locations.
    /// </summary>
    public enum MeasLocationType
    {
        GENERAL
    }
}
