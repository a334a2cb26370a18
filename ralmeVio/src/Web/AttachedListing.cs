namespace ralmeVio.Web
{
    /// <summary>
    /// Summary description for AttachedListing
    /// </summary>
    [System.Serializable]
    public class AttachedListing
    {
        /// <summary>
        /// The listing is kept as a string; IsPdf tells how it is to be rendered.
        /// </summary>
        public string Listing { get; set; }
        public bool IsPdf { get; set; }
    }
}
