namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// What kind of party a listing participant is.
    /// </summary>
    public enum ParticipantType
    {
        Agent = 1
    }
}
