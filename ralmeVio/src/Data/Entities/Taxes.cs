/*
 * Maps rows of the Taxes table to objects through LINQ to SQL attributes, with saves going through
 * the Entity base on the calviNoDataContext.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The yearly charges of a listed property.
    /// </summary>
    [Table(Name = "Taxes")]
    public partial class Taxes : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// The charges mix nullable decimal amounts with text columns (Electric, Heating,
        /// Insurance, ManagementTax, Reserve, Sewer), so only the decimal ones can be summed or
        /// compared as numbers.
        /// </summary>
        [Column] public decimal? CommonCharges { get; set; }
        [Column] public string Electric { get; set; }
        [Column] public decimal? Fuel { get; set; }
        [Column] public string Heating { get; set; }
        [Column] public string Insurance { get; set; }
        [Column] public decimal? Maintenance { get; set; }
        [Column] public string ManagementTax { get; set; }
        [Column] public decimal? Miscellaneous { get; set; }
        [Column] public decimal? ParkingCharges { get; set; }
        [Column] public decimal? Payroll { get; set; }
        [Column] public decimal? Rent { get; set; }
        [Column] public string Reserve { get; set; }
        [Column] public string Sewer { get; set; }
        /// <summary>
        /// TotalExpenses is a stored column of its own; nothing here derives it from the other
        /// amounts.
        /// </summary>
        [Column] public decimal? TotalExpenses { get; set; }
    }
}
