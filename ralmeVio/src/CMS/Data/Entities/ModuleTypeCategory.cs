namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// The kind of a module type (ModuleType.Category holds its number); the generator lists the form modules of
    /// a kind.
    /// </summary>
    public enum ModuleTypeCategory
    {
    }
}
