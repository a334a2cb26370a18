using ralmeVio.DataCore;

namespace ralmeVio.eResourceManager.DataContext
{
    /// <summary>
    /// The store of resource strings.
    /// </summary>
    public class ResourceManagerDataContext : DataContextBase
    {
    }
}
