using System.Collections;
using System.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// One page of rows for a list control, with the count of all rows that matched.
    /// </summary>
    public class CustomDataSource : IEnumerable
    {
        public CustomDataSource(IEnumerable dataSource, int totalItems)
        {
            DataSource = dataSource;
            TotalItems = totalItems;
        }

        public IEnumerable DataSource { get; private set; }

        public int TotalItems { get; private set; }

        public object this[int index]
        {
            get { return DataSource.Cast<object>().ElementAt(index); }
        }

        public IEnumerator GetEnumerator()
        {
            return DataSource.GetEnumerator();
        }
    }
}
