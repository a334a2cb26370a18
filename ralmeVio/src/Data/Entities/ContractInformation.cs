/*
 * Maps the terms attached to a listing as a flat set of nullable columns. These cover compensation
 * figures, agency and fee texts, financing and lease terms, a rental permit, and rent amounts by
 * period. It has no methods or associations, and every value but Id may be null.
 */
using System;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The terms a listing is offered on: compensation, fees, financing, lease and rent amounts.
    /// </summary>
    [Table(Name = "ContractInformation")]
    public partial class ContractInformation : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Amounts use decimal?, so an absent value stays null rather than 0.
        /// </summary>
        [Column] public decimal? BrokerAgencyCompensation { get; set; }
        [Column] public decimal? BuyerAgencyCompensation { get; set; }
        [Column] public decimal? SellerAgencyCompensation { get; set; }
        [Column] public decimal? RentingBrokerCompensation { get; set; }
        [Column] public string Agency { get; set; }
        /// <summary>
        /// The only flag here, nullable so that unset differs from false.
        /// </summary>
        [Column] public bool? NegotiateDirect { get; set; }
        [Column] public string AgencyOffered { get; set; }
        [Column] public string BylawsAttached { get; set; }
        [Column] public string CompensationPaidBy { get; set; }
        /// <summary>
        /// Held as text, not a number, so any arithmetic needs parsing first.
        /// </summary>
        [Column] public string DeductiblePercent { get; set; }
        [Column] public string Fees { get; set; }
        [Column] public string FinanceRestrictions { get; set; }
        [Column] public string Lease { get; set; }
        [Column] public string MgePhone { get; set; }
        [Column] public string OpenPrivateOrCMA { get; set; }
        [Column] public string OptionToBuy { get; set; }
        [Column] public string OtherFees { get; set; }
        [Column] public string OwnerFinancing { get; set; }
        [Column] public string OwnerWillSubordinate { get; set; }
        [Column] public string PresBoardMgeAgent { get; set; }
        [Column] public string SecurityDeposit { get; set; }
        [Column] public string Terms { get; set; }
        [Column] public DateTime? PermitExpireDate { get; set; }
        /// <summary>
        /// Stored as int?, so a permit number with letters or leading zeros cannot be kept as
        /// given.
        /// </summary>
        [Column] public int? PermitNumber { get; set; }
        [Column] public string SeasonalOrYearRoundRental { get; set; }
        [Column] public string OffSeasonRentDescription { get; set; }
        [Column] public decimal? OffSeasonRentAmount { get; set; }
        /// <summary>
        /// Six free-text rent type slots, with no link in this class to the amount columns below.
        /// </summary>
        [Column] public string RentType1 { get; set; }
        [Column] public string RentType2 { get; set; }
        [Column] public string RentType3 { get; set; }
        [Column] public string RentType4 { get; set; }
        [Column] public string RentType5 { get; set; }
        [Column] public string RentType6 { get; set; }
        /// <summary>
        /// Rent amounts per period: a full year, a week, and named summer spans; each may be null.
        /// </summary>
        [Column] public decimal? YearRentAmount { get; set; }
        [Column] public decimal? WeeklyRentAmount { get; set; }
        [Column] public decimal? MemorialLabourRentAmount { get; set; }
        [Column] public decimal? JuneRentAmount { get; set; }
        [Column] public decimal? JulyRentAmount { get; set; }
        [Column] public decimal? JulyAugustRentAmount { get; set; }
        [Column] public decimal? AugLabourDayRentAmount { get; set; }
    }
}
