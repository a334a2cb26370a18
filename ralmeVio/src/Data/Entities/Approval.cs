/*
 * A LINQ to SQL entity for the Approval table that records the approvals and permits of a listed
 * property, each stored as free text.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The approvals and permits a listed property has or needs.
    /// </summary>
    [Table(Name = "Approval")]
    public partial class Approval : Entity<calviNoDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// Generated by the database on insert.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// These are strings rather than flags, so any text can be stored; null means no value.
        /// </summary>
        [Column] public string BoardHealthApproved { get; set; }
        [Column] public string BuildingPermit { get; set; }
        [Column] public string GovernmentApprovalPending { get; set; }
        [Column] public string OtherApprovalNecessary { get; set; }
        [Column] public string PlanningBoardApproved { get; set; }
        [Column] public string SpecialConditions { get; set; }
        [Column] public string Survey { get; set; }
        [Column] public string VarianceNeeded { get; set; }
    }
}
