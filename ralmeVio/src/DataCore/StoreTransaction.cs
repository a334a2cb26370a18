using System.Data;
using System.Data.Common;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// A transaction of a data context: while it is the context's Transaction, SubmitChanges keeps the session's
    /// changes; Commit writes them, Rollback drops them (the session reads the store afresh).
    /// </summary>
    public class StoreTransaction : DbTransaction
    {
        readonly StoreConnection connection;
        readonly DataContextBase context;
        readonly IsolationLevel isolationLevel;

        public StoreTransaction(StoreConnection connection, DataContextBase context, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.context = context;
            this.isolationLevel = isolationLevel;
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return isolationLevel; }
        }

        public override void Commit()
        {
            context.Transaction = null;
            context.SubmitChanges();
        }

        public override void Rollback()
        {
            context.Transaction = null;
            context.Dispose();
        }
    }
}
