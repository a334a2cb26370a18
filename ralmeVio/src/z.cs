namespace ralmeVio
{
    /// <summary>
    /// A name and value pair that lists bind to (Constants.BindSettings).
    /// </summary>
    public class z<TKey, TValue>
    {
        public z(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }
}
