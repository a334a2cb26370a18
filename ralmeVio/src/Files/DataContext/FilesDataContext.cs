using ralmeVio.DataCore;

namespace ralmeVio.Files.DataContext
{
    /// <summary>
    /// The store of uploaded files.
    /// </summary>
    public class FilesDataContext : DataContextBase
    {
    }
}
