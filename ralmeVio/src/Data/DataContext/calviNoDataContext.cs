using ralmeVio.DataCore;

namespace ralmeVio.Data.DataContext
{
    /// <summary>
    /// The store of listings, offices, members and contacts.
    /// </summary>
    public class calviNoDataContext : DataContextBase
    {
    }
}
