namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A development's id, site and alias, as the rewrite rules read them.
    /// </summary>
    public class DevelopmentSiteModel
    {
        public int Id { get; set; }

        public int SiteId { get; set; }

        public string Alias { get; set; }
    }
}
