namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The role a participant has in a listing. The editor saves the agents under the ...Agent names and
    /// reads them back under the short names, so each pair is one value.
    /// </summary>
    public enum ParticipantRole
    {
        ListingAgent = 1,
        CoListingAgent = 2,
        SellingAgent = 3,
        Listing = ListingAgent,
        CoListing = CoListingAgent,
        Selling = SellingAgent
    }
}
