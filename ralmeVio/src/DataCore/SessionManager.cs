using System;
using System.Web;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Hands out the session (data context) of TContext: one per web request, kept in the request's items, or one
    /// per thread outside a web request. SessionModule closes them when a request ends.
    /// </summary>
    public class SessionManager<TContext> where TContext : DataContextBase, new()
    {
        public static readonly SessionManager<TContext> Instance = new SessionManager<TContext>();

        [ThreadStatic]
        static TContext threadSession;

        static readonly string key = "DataCore.Session." + typeof(TContext).FullName;

        SessionManager()
        {
        }

        public TContext Session
        {
            get
            {
                var context = HttpContext.Current;
                if (context == null)
                    return threadSession ?? (threadSession = new TContext());
                var session = context.Items[key] as TContext;
                if (session == null)
                    context.Items[key] = session = new TContext();
                return session;
            }
        }

        /// <summary>
        /// Drops the session without writing; the next use opens a new one that reads the store afresh.
        /// </summary>
        public void CloseSession()
        {
            var context = HttpContext.Current;
            TContext session;
            if (context == null)
            {
                session = threadSession;
                threadSession = null;
            }
            else
            {
                session = context.Items[key] as TContext;
                context.Items.Remove(key);
            }
            if (session != null)
                session.Dispose();
        }
    }
}
