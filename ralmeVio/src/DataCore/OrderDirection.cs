/*
 * Sort direction; the aliases let order texts spell each direction three ways.
 */
namespace ralmeVio.DataCore
{
    public enum OrderDirection
    {
        Ascending = 0,
        Asc = Ascending,
        ASC = Ascending,
        Descending = 1,
        Desc = Descending,
        DESC = Descending
    }
}
