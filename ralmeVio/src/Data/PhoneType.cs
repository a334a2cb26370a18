namespace ralmeVio.Data
{
    /// <summary>
    /// What a phone number of a person, office or contact is.
    /// </summary>
    public enum PhoneType
    {
        Office,
        Home,
        MobilePhone,
        WorkPhone,
        FaxPhone,
        Main,
        Phone,
        Other
    }
}
