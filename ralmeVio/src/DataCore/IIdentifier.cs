namespace ralmeVio.DataCore
{
    /// <summary>
    /// An entity reached by its key (Factory.GetEntity, list controls selecting an entity).
    /// </summary>
    public interface IIdentifier<TKey>
    {
        TKey Id { get; }
    }
}
