namespace ralmeVio.Data
{
    /// <summary>
    /// What an e-mail address of a person, office or contact is for.
    /// </summary>
    public enum EmailType
    {
        Primary,
        Business,
        Personal,
        Email,
        Email1,
        HOME,
        Text,
        TextMessage,
        TextMessaging,
        SMS,
        InternalUse,
        OtherToSend,
        ContactOther,
        UnKnown
    }
}
