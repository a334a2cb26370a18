namespace ralmeVio.DataCore
{
    /// <summary>
    /// One ordering of a list: a field (a property path such as "Person.FirstName") and a direction.
    /// </summary>
    public partial class OrderByStruct
    {
        public OrderByStruct(string fieldName, OrderDirection direction)
        {
            FieldName = fieldName;
            Direction = direction;
        }

        public string FieldName { get; set; }

        public OrderDirection Direction { get; set; }
    }
}
