/*
 * Maps the ModuleType table of section kinds, each with a name, a user control path and a numeric
 * Category. Rows are read by id, by exact name, as the whole table, or as the whole table sorted
 * by Name. GetModules and GetModulesNoCache both just return AllModuleType, so each call reads the
 * table again.
 */
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A kind of section: Path is the user control (.ascx, relative to the web root) PageBase loads for it.
    /// </summary>
    [Table(Name = "ModuleType")]
    public partial class ModuleType : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string Path { get; set; }

        public static ModuleType GetModuleById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<ModuleType, int>(id);
        }

        /// <summary>
        /// Holds the number of a ModuleTypeCategory value as a plain int.
        /// </summary>
        [Column] public int Category { get; set; }

        public static List<ModuleType> AllModuleType()
        {
            return Factory<DataCMSDataContext>.GetTable<ModuleType>().ToList();
        }

        public static List<ModuleType> GetModules()
        {
            return AllModuleType();
        }

        public static List<ModuleType> GetModulesNoCache()
        {
            return AllModuleType();
        }

        public static List<ModuleType> BindModules()
        {
            // Sorts in memory after the full table has loaded, using the default string comparer
            // on Name.
            return AllModuleType().OrderBy(m => m.Name).ToList();
        }

        public static ModuleType Get(string name)
        {
            // Returns the first row whose Name matches exactly, or null if none does.
            return Factory<DataCMSDataContext>.GetTable<ModuleType>().FirstOrDefault(m => m.Name == name);
        }
    }
}
