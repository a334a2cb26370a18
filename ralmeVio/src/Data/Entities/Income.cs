/*
 * Maps one Income row, linked to its listing through ListingId. Both sides of that link are kept
 * in step whenever a listing is assigned, and lines are looked up by their number within a
 * listing.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// One numbered income line of a listed property.
    /// </summary>
    [Table(Name = "Income")]
    public partial class Income : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Listing> _Listing;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public int IncomeOrder { get; set; }

        [Column]
        public string IncomeDescription { get; set; }

        [Column]
        public decimal? IncomeAmount { get; set; }

        [Association(Storage = "_Listing", ThisKey = "ListingId", OtherKey = "Id", IsForeignKey = true)]
        public Listing Listing
        {
            get { return _Listing.Entity; }
            // Copies the listing's current Id into ListingId and adds this line to the listing's
            // Incomes when missing; assigning null clears only the reference, leaving ListingId
            // and the set untouched.
            set { _Listing.Entity = value; if (value != null) { ListingId = value.Id; if (!value.Incomes.Contains(this)) value.Incomes.Add(this); } }
        }

        /// <summary>
        /// The income line of that number of a listing, or null.
        /// </summary>
        public static Income GetIncomeByIncomeOrder(Listing listing, int incomeOrder)
        {
            // With no line of that number, a new unsaved Income carrying only IncomeOrder comes
            // back, not attached to the listing.
            return listing.Incomes.FirstOrDefault(i => i.IncomeOrder == incomeOrder) ?? new Income { IncomeOrder = incomeOrder };
        }
    }
}
