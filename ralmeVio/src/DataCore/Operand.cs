namespace ralmeVio.DataCore
{
    /// <summary>
    /// How a criterion compares its field with its value; the name is the operator of the criteria text
    /// ("(Field@Equal@Value)"). Between takes a range "min-max", where either end may be left open ("100000-",
    /// "-200000").
    /// </summary>
    public enum Operand
    {
        None,
        Equal,
        NotEqual,
        Like,
        In,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        Between
    }
}
