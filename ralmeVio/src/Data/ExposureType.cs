namespace ralmeVio.Data
{
    /// <summary>
    /// The side a property faces.
    /// </summary>
    public enum ExposureType
    {
        Undefined = 0
    }
}
