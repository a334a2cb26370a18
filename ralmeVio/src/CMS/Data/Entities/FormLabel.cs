/*
 * Maps the FormLabel table, which holds one text per form section, culture and name, and reads a
 * row by that triple through the shared data context factory.
 */
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A text of a form section in one culture (the form's title, "FormTitle").
    /// </summary>
    [Table(Name = "FormLabel")]
    public partial class FormLabel : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SectionId { get; set; }

        [Column]
        public string CultureName { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string Value { get; set; }

        /// <summary>
        /// Matches all three keys exactly. It returns null when no row matches, and the first row
        /// the database yields when several share the triple.
        /// </summary>
        public static FormLabel GetFormLabelBySectionCultureName(int sectionId, string cultureName, string name)
        {
            return Factory<DataCMSDataContext>.GetTable<FormLabel>().FirstOrDefault(l => l.SectionId == sectionId && l.CultureName == cultureName && l.Name == name);
        }
    }
}
