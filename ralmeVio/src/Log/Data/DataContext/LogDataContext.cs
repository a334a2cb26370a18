using ralmeVio.DataCore;

namespace ralmeVio.Log.Data.DataContext
{
    /// <summary>
    /// The store of visitors and transactions.
    /// </summary>
    public class LogDataContext : DataContextBase
    {
    }
}
