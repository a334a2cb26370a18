using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A listing participant who is a member (agent) of the site; stored with the other participants.
    /// </summary>
    [Table(Name = "Participant")]
    public partial class ParticipantMember : Participant
    {
    }
}
