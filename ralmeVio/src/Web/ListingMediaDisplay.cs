/*
 * Holds one listing media item for display: its URL, description, status, and main-picture and
 * map-image flags.
 */
using ralmeVio.Data;

namespace ralmeVio.Web
{
    public class ListingMediaDisplay
    {
        public string MediaUrl { get; set; }
        public string MediaDescription { get; set; }
        public ListingStatus Status { get; set; }
        public bool IsMainPicture { get; set; }
        public bool IsGoogleMap { get; set; }
    }
}
