namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Which biography of an agent a text is; Regular is the name the newer agent editor gives the default one.
    /// </summary>
    public enum BiographyType
    {
        Default,
        Regular = Default,
        Enhanced,
        Testimonials,
        Career
    }
}
