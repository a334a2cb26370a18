using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.DataContext
{
    /// <summary>
    /// The store of the CMS: sites, pages, sections, settings, users.
    /// </summary>
    public class DataCMSDataContext : DataContextBase
    {
    }
}
