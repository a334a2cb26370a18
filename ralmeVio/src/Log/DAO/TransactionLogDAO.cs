/*
 * Maps one row of the TransactionLog table in the log store, inserted and submitted by
 * DAO.SaveTransaction.
 */
using System;
using System.Data.Linq.Mapping;
using ralmeVio.DataCore;
using ralmeVio.Log.Data.DataContext;

namespace ralmeVio.Log.DAO
{
    /// <summary>
    /// One admin request: who asked for which page, from where and when.
    /// </summary>
    [Table(Name = "TransactionLog")]
    public class TransactionLogDAO : Entity<LogDataContext>
    {
        /// <summary>
        /// The store generates Id on insert, so a new log keeps 0 until it is submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string PageName { get; set; }

        [Column]
        public string Referrer { get; set; }

        [Column]
        public string RemoteIp { get; set; }

        [Column]
        public string SessionId { get; set; }

        [Column]
        public int SiteId { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so a log saved without setting it carries
        /// DateTime.MinValue.
        /// </summary>
        [Column]
        public DateTime TransactionDate { get; set; }

        [Column]
        public int UserSiteId { get; set; }
    }
}
