namespace ralmeVio.Data
{
    /// <summary>
    /// What kind of lead a contact is: how it came in, or who it is to the office.
    /// </summary>
    public enum ContactType
    {
        Contact,
        Hotsheet,
        NewsFeeds,
        WellbeAgent,
        WellbeClient,
        UnKnown,
        Registered,
        AgentContact,
        MemberContact,
        IAmVisiting,
        AgentWebsite
    }
}
