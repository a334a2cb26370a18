namespace ralmeVio.Data
{
    /// <summary>
    /// What an address is: a person's home or a listed property.
    /// </summary>
    public enum AddressType
    {
        HomeAddress,
        PropertyAddress
    }
}
