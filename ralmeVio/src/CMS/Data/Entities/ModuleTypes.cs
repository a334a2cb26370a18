namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// Module types the generator's page builders add by number (the ModuleType row's id): the listing results and
    /// details, the agent directory and profile are the seed's modules; the others have no module in this program and
    /// are numbered in the generator's id range.
    /// </summary>
    public enum ModuleTypes
    {
        CriteriaString = 1004,
        CriteriaStringWithSort = 9001,
        ListingDetails = 1005,
        GoogleMap = 9002,
        GoogleMapSearchResults = 9003,
        StratusDisclaimers = 9004,
        CustomPagesMeta = 9005,
        CustomSavedSearch = 9006,
        CustomAgentDirectory = 2001,
        CustomAgentDetails = 2002
    }
}
