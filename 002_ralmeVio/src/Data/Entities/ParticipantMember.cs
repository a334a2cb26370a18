namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A listing participant who is a member (agent) of the site; stored with the other participants.
    /// </summary>
    public partial class ParticipantMember : Participant
    {
    }
}
