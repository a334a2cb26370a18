/*
 * Maps rows of the MortgageInformation table through LINQ to SQL attributes and inherits its
 * storage behaviour from Entity. Every column except Id is held as a string, so amounts and dates
 * are kept as raw text.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The mortgages of a listed property: assumable and proposed ones, payments, lenders and maturity.
    /// </summary>
    [Table(Name = "MortgageInformation")]
    public partial class MortgageInformation : Entity<calviNoDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// The database assigns Id on insert, and LINQ to SQL reads it back after the insert is
        /// submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column] public string AssumableMtg1 { get; set; }
        [Column] public string AssumableMtg2 { get; set; }
        [Column] public string ProposedMortgage { get; set; }
        /// <summary>
        /// These columns and the payment, lender and maturity columns below come in numbered sets
        /// of three.
        /// </summary>
        [Column] public string FirstAssumPrc { get; set; }
        [Column] public string SecondAssumPrc { get; set; }
        [Column] public string ThirdAssumPrc { get; set; }
        [Column] public string MonthlyPayment1 { get; set; }
        [Column] public string MonthlyPayment2 { get; set; }
        [Column] public string MonthlyPayment3 { get; set; }
        [Column] public string BankPrivate1 { get; set; }
        [Column] public string BankPrivate2 { get; set; }
        [Column] public string BankPrivate3 { get; set; }
        /// <summary>
        /// The maturity dates are strings, so nothing parses or checks them as dates when they are
        /// loaded or stored.
        /// </summary>
        [Column] public string MaturityDate1 { get; set; }
        [Column] public string MaturityDate2 { get; set; }
        [Column] public string MaturityDate3 { get; set; }
    }
}
