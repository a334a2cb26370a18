namespace ralmeVio.Data
{
    /// <summary>
    /// Where the office stands with a contact activity: what, if anything, an agent still has to do.
    /// </summary>
    public enum ActivityStatus
    {
        Created,
        MustCall,
        New,
        NoActionRequired,
        Pending,
        RemedialAction
    }
}
