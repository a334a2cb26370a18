namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A row (a listing) that names the agents to contact about it: ContactablePersons holds their member ids.
    /// </summary>
    public interface IContactablePersons
    {
        string ContactablePersons { get; }
    }
}
