/*
 * Serves as the DbConnection of a DataContextBase without running any commands. Open and Close
 * only change the State it reports. BeginTransaction hands out a StoreTransaction bound to the
 * same context, so that transaction's Commit and Rollback act on that context. Database reports
 * the context's type name, and DataSource reports the shared store folder. Creating a command or
 * changing the database throws NotSupportedException.
 */
using System;
using System.Data;
using System.Data.Common;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// The connection of a data context (DataContextBase.Connection) as LINQ to SQL callers use it: to begin a
    /// transaction around the context's SubmitChanges. It runs no commands.
    /// </summary>
    public class StoreConnection : DbConnection
    {
        readonly DataContextBase context;
        ConnectionState state = ConnectionState.Closed;

        public StoreConnection(DataContextBase context)
        {
            this.context = context;
        }

        public override string ConnectionString { get; set; }

        public override string Database
        {
            get { return context.GetType().Name; }
        }

        public override string DataSource
        {
            get { return DataContextBase.StoreFolder; }
        }

        public override string ServerVersion
        {
            get { return string.Empty; }
        }

        public override ConnectionState State
        {
            get { return state; }
        }

        public override void Open()
        {
            // Only the reported state changes; nothing in the store is opened.
            state = ConnectionState.Open;
        }

        public override void Close()
        {
            state = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The base class's BeginTransaction lands here, and the transaction receives the context,
        /// not a command.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new StoreTransaction(this, context, isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            throw new NotSupportedException();
        }
    }
}
