namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// What the slideshow of an agent's subsite shows: the agent's own listings or the website's featured ones
    /// (AgentSubsiteListingsSlideShowXml, ShowWebsiteFeatured=On).
    /// </summary>
    public enum AgentSubsiteSlideType
    {
        MyListings,
        WebsiteFeatured
    }
}
