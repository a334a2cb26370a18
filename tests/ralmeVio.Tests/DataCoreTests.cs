using System;
using System.IO;
using System.Linq;
using ralmeVio.DataCore;
using ralmeVio.Log.Data.DataContext;
using ralmeVio.Log.DAO;
using Xunit;

namespace ralmeVio.Tests
{
    public class DataCoreTests
    {
        public DataCoreTests()
        {
            TestStore.Reset();
        }

        [Fact]
        public void SavedRowsGetKeysAndComeBackFromTheFiles()
        {
            Assert.EndsWith("store", DataContextBase.StoreFolder);
            var first = new TransactionLogDAO { PageName = "/administration/main.aspx", TransactionDate = new DateTime(2026, 12, 1) };
            first.Save();
            DAO.SaveTransaction(new TransactionLogDAO { PageName = "/administration/listings.aspx" });
            Assert.Equal(1, first.Id);

            TestStore.CloseSessions();
            var rows = Factory<LogDataContext>.GetTable<TransactionLogDAO>().OrderBy(t => t.Id).ToList();
            Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.Id));
            Assert.Equal(new DateTime(2026, 12, 1), rows[0].TransactionDate);
        }

        [Fact]
        public void ASessionClosedWithoutSubmitChangesWritesNothing()
        {
            new TransactionLogDAO { PageName = "kept" }.Save();
            TestStore.CloseSessions();
            var row = Factory<LogDataContext>.GetTable<TransactionLogDAO>().Single();
            row.PageName = "changed";
            Factory<LogDataContext>.Insert(new TransactionLogDAO { PageName = "new" });
            TestStore.CloseSessions();
            Assert.Equal("kept", Factory<LogDataContext>.GetTable<TransactionLogDAO>().Single().PageName);
        }
    }
}
