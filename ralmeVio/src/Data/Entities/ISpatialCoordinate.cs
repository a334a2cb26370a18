namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A point on the map.
    /// </summary>
    public interface ISpatialCoordinate
    {
        double? Latitude { get; }
        double? Longitude { get; }
    }
}
