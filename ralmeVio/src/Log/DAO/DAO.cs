/*
 * Keeps the current request's TransactionLogDAO in HttpContext.Items under one key. It also saves
 * a given log through the log store's factory. Outside a web request, the getter gives null and
 * the setter does nothing.
 */
using System.Web;
using ralmeVio.DataCore;
using ralmeVio.Log.Data.DataContext;

namespace ralmeVio.Log.DAO
{
    /// <summary>
    /// The transaction log of the current request, saved when the request ends.
    /// </summary>
    public static class DAO
    {
        const string key = "Log.DAO.CurrentTransaction";

        public static TransactionLogDAO CurrentTransaction
        {
            get { return HttpContext.Current != null ? HttpContext.Current.Items[key] as TransactionLogDAO : null; }
            set
            {
                if (HttpContext.Current != null)
                    HttpContext.Current.Items[key] = value;
            }
        }

        public static void SaveTransaction(TransactionLogDAO transaction)
        {
            // A null log, such as CurrentTransaction gives when none is set, saves nothing.
            if (transaction == null)
                return;
            Factory<LogDataContext>.Insert(transaction);
            Factory<LogDataContext>.SubmitChanges();
        }
    }
}
