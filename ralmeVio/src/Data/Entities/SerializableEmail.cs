namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A mail as a contact activity keeps it (subject, message, listings sent), serializable to XML like
    /// SerializableDictionary.
    /// </summary>
    public class SerializableEmail<TKey, TValue> : SerializableDictionary<TKey, TValue>
    {
    }
}
