/*
 * Writes the video and virtual tour fields of the listing edit form back onto the ListingMedia
 * rows of CurrentListing, where each row pairs the listing with one Media record. The fixed fields
 * are matched to rows by media type plus ListingMediaOrder. A filled text box updates the matching
 * row or creates one, and a blank box removes the row and its Media through
 * Factory<calviNoDataContext>.Remove. Repeater rows carry a media ID in a hidden field: ID 0 or
 * blank together with a link creates a row, while a known ID updates that row or, if its link is
 * blank, removes it. Neither method calls a save or submit itself; they only change entity objects
 * and call Remove.
 */
using ralmeVio;
using ralmeVio.CMS;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {
        /// <summary>
        /// Handles the primary video link (type VideoLink, order 1) first, then every row of the
        /// enhanced video repeater, if that repeater is on the page.
        /// </summary>
        private void SaveVideoListing()
        {
            string listingVideo = GetControlValue<string>("txtListingVideo");
            bool listingVideoShowOnline = GetControlValue<bool>("chkListingVideoShowOnline");

            if (!string.IsNullOrEmpty(listingVideo))
            {
                // Order 1 is what tells the primary video apart from enhanced videos of the same
                // VideoLink type, because enhanced rows are given orders from 2 upward.
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VideoLink) && m.ListingMediaOrder == 1).FirstOrDefault();
                // The new row is not kept in any variable used later; assigning Listing =
                // CurrentListing is its only link to the listing being edited.
                if (listingMedia == null)
                    listingMedia = new ListingMedia { Listing = CurrentListing, Media = new Media() };
                // Writing the order and type again on a row that was found changes nothing, but a
                // newly created row and Media would have neither set without these lines.
                listingMedia.ListingMediaOrder = 1;
                listingMedia.ShowOnline = listingVideoShowOnline;
                listingMedia.Media.MediaType = ralmeVio.Data.MediaType.VideoLink;
                listingMedia.Media.MediaUrl = listingVideo;
            }
            else
            {
                // A blank text box means the user cleared the primary video, so any existing
                // order-1 VideoLink row is deleted; if there is none, nothing happens.
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VideoLink) && m.ListingMediaOrder == 1).FirstOrDefault();
                if (listingMedia != null)
                {
                    // The Media reference is read before the link row is removed, so the Media
                    // record can still be removed afterwards; the link row is always removed
                    // before its Media.
                    Media media = listingMedia.Media;
                    Factory<calviNoDataContext>.Remove(listingMedia);
                    if (media != null)
                        Factory<calviNoDataContext>.Remove(media);
                }
            }

            // The control is searched for recursively from the page, and a null result skips all
            // enhanced video handling.
            Repeater rptEnhancedVideoListings = (Repeater)Helper.FindControlRecursive(Page, "rptEnhancedVideoListings");
            if (rptEnhancedVideoListings != null)
            {
                foreach (RepeaterItem item in rptEnhancedVideoListings.Items)
                {
                    HiddenField hidEnhancedVideoListingId = (HiddenField)Helper.FindControlRecursive(item, "hidEnhancedVideoListingId");
                    TextBox txtEnhancedVideoListingLink = (TextBox)Helper.FindControlRecursive(item, "txtEnhancedVideoListingLink");
                    CheckBox chkShowEnhancedVideoListingOnline = (CheckBox)Helper.FindControlRecursive(item, "chkShowEnhancedVideoListingOnline");

                    // A new row is created only when the hidden ID is "0" or empty and a link was
                    // typed. An empty ID with an empty link falls into the else branch, where
                    // TryParse fails and the row is ignored.
                    if ((hidEnhancedVideoListingId.Value == "0" || string.IsNullOrEmpty(hidEnhancedVideoListingId.Value)) && !string.IsNullOrEmpty(txtEnhancedVideoListingLink.Text))
                    {
                        Media newMedia = new Media
                        {
                            MediaDescription = "Enhanced Video URL",
                            MediaSource = MediaSource.LinkedIn,
                            MediaType = ralmeVio.Data.MediaType.VideoLink,
                            MediaUrl = txtEnhancedVideoListingLink.Text
                        };

                        // The order is offset by 2 so enhanced videos never take the primary
                        // video's order 1. For example, repeater item 0 gets order 2 and item 3
                        // gets order 5.
                        ListingMedia newListingMedia = new ListingMedia { Listing = CurrentListing, Media = newMedia, ListingMediaOrder = 2 + item.ItemIndex, ShowOnline = chkShowEnhancedVideoListingOnline.Checked };
                    }
                    else
                    {
                        int result;
                        ListingMedia existingListingMedia = null;
                        // A hidden value that is not a number leaves existingListingMedia null, so
                        // that repeater row is skipped without any error.
                        if (int.TryParse(hidEnhancedVideoListingId.Value, out result))
                            existingListingMedia = ListingMedia.GetListingMediaByMediaID(int.Parse(hidEnhancedVideoListingId.Value), false);

                        // A row found by ID is dropped unless it is already in
                        // CurrentListing.ListingMedias, so the edit or delete below only touches
                        // media that belong to this listing.
                        if (existingListingMedia != null && !CurrentListing.ListingMedias.Contains(existingListingMedia))
                            existingListingMedia = null;

                        // An existing row with no Media gets neither an update nor a removal.
                        if (existingListingMedia != null)
                            if (existingListingMedia.Media != null)
                            {
                                // A non-empty link updates the URL and visibility in place; the
                                // order, type and description stay as they were.
                                if (!string.IsNullOrEmpty(txtEnhancedVideoListingLink.Text))
                                {
                                    existingListingMedia.Media.MediaUrl = txtEnhancedVideoListingLink.Text;
                                    existingListingMedia.ShowOnline = chkShowEnhancedVideoListingOnline.Checked;
                                }
                                else
                                {
                                    // A cleared link deletes the row and its Media, in the same
                                    // order as for the primary video: link row first, then the
                                    // Media captured before it.
                                    Media old = existingListingMedia.Media;
                                    Factory<calviNoDataContext>.Remove(existingListingMedia);
                                    Factory<calviNoDataContext>.Remove(old);
                                }
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Handles one 3D tour slot and four numbered tour slots, then the enhanced tour repeater;
        /// each fixed slot follows the same find, create, update or remove pattern as the primary
        /// video.
        /// </summary>
        private void SaveVirtualTours()
        {
            // Each text box maps to its own slot: URL1 to URL4 become VirtualTourLink orders 1 to
            // 4, and the 3D box becomes Video3DLink order 1.
            string listingVirtualTour1 = GetControlValue<string>("txtVirtualTourURL1");
            string listingVirtualTour2 = GetControlValue<string>("txtVirtualTourURL2");
            string listingVirtualTour3 = GetControlValue<string>("txtVirtualTourURL3");
            string listingVirtualTour4 = GetControlValue<string>("txtVirtualTourURL4");
            string listingVirtualTour3D = GetControlValue<string>("txt3DVirtualTourURL");

            bool listingVirtualTourShowOnline1 = GetControlValue<bool>("chkShowVirtualTourOnline1");
            bool listingVirtualTourShowOnline2 = GetControlValue<bool>("chkShowVirtualTourOnline2");
            bool listingVirtualTourShowOnline3 = GetControlValue<bool>("chkShowVirtualTourOnline3");
            bool listingVirtualTourShowOnline4 = GetControlValue<bool>("chkShowVirtualTourOnline4");
            bool listingVirtualTourShowOnline3D = GetControlValue<bool>("chkShow3DVirtualTourOnline");

            // The 3D tour can share order 1 with the first plain tour because the lookup also
            // matches on media type, Video3DLink or VirtualTourLink.
            if (!string.IsNullOrEmpty(listingVirtualTour3D))
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.Video3DLink) && m.ListingMediaOrder == 1).FirstOrDefault();
                if (listingMedia == null)
                    listingMedia = new ListingMedia { Listing = CurrentListing, Media = new Media() };
                listingMedia.ListingMediaOrder = 1;
                listingMedia.ShowOnline = listingVirtualTourShowOnline3D;
                listingMedia.Media.MediaType = ralmeVio.Data.MediaType.Video3DLink;
                listingMedia.Media.MediaUrl = listingVirtualTour3D;
                // Only the 3D slot sets MediaSource here; the four plain tour slots leave
                // MediaSource as it already is.
                listingMedia.Media.MediaSource = MediaSource.LinkedIn;
            }
            else
            {
                // Clearing the 3D box removes only the Video3DLink order-1 row and its Media;
                // plain tour rows are not matched by this lookup.
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.Video3DLink) && m.ListingMediaOrder == 1).FirstOrDefault();
                if (listingMedia != null)
                {
                    Media media = listingMedia.Media;
                    Factory<calviNoDataContext>.Remove(listingMedia);
                    if (media != null)
                        Factory<calviNoDataContext>.Remove(media);
                }
            }

            // Slot 1 of the plain tours: it looks up, creates or removes the VirtualTourLink row
            // with order 1.
            if (!string.IsNullOrEmpty(listingVirtualTour1))
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VirtualTourLink) && m.ListingMediaOrder == 1).FirstOrDefault();
                if (listingMedia == null)
                    listingMedia = new ListingMedia { Listing = CurrentListing, Media = new Media() };
                listingMedia.ListingMediaOrder = 1;
                listingMedia.ShowOnline = listingVirtualTourShowOnline1;
                listingMedia.Media.MediaType = ralmeVio.Data.MediaType.VirtualTourLink;
                listingMedia.Media.MediaUrl = listingVirtualTour1;
            }
            else
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VirtualTourLink) && m.ListingMediaOrder == 1).FirstOrDefault();
                if (listingMedia != null)
                {
                    Media media = listingMedia.Media;
                    Factory<calviNoDataContext>.Remove(listingMedia);
                    if (media != null)
                        Factory<calviNoDataContext>.Remove(media);
                }
            }

            // Slot 2 uses order 2. A missing row is created, so filling only URL2 gives a listing
            // that has order 2 but no order 1.
            if (!string.IsNullOrEmpty(listingVirtualTour2))
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VirtualTourLink) && m.ListingMediaOrder == 2).FirstOrDefault();
                if (listingMedia == null)
                    listingMedia = new ListingMedia { Listing = CurrentListing, Media = new Media() };
                listingMedia.ListingMediaOrder = 2;
                listingMedia.ShowOnline = listingVirtualTourShowOnline2;
                listingMedia.Media.MediaType = ralmeVio.Data.MediaType.VirtualTourLink;
                listingMedia.Media.MediaUrl = listingVirtualTour2;
            }
            else
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VirtualTourLink) && m.ListingMediaOrder == 2).FirstOrDefault();
                if (listingMedia != null)
                {
                    Media media = listingMedia.Media;
                    Factory<calviNoDataContext>.Remove(listingMedia);
                    if (media != null)
                        Factory<calviNoDataContext>.Remove(media);
                }
            }

            // Slot 3 works the same way with order 3.
            if (!string.IsNullOrEmpty(listingVirtualTour3))
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VirtualTourLink) && m.ListingMediaOrder == 3).FirstOrDefault();
                if (listingMedia == null)
                    listingMedia = new ListingMedia { Listing = CurrentListing, Media = new Media() };
                listingMedia.ListingMediaOrder = 3;
                listingMedia.ShowOnline = listingVirtualTourShowOnline3;
                listingMedia.Media.MediaType = ralmeVio.Data.MediaType.VirtualTourLink;
                listingMedia.Media.MediaUrl = listingVirtualTour3;
            }
            else
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VirtualTourLink) && m.ListingMediaOrder == 3).FirstOrDefault();
                if (listingMedia != null)
                {
                    Media media = listingMedia.Media;
                    Factory<calviNoDataContext>.Remove(listingMedia);
                    if (media != null)
                        Factory<calviNoDataContext>.Remove(media);
                }
            }

            // Slot 4 works the same way with order 4, the highest order any fixed tour slot uses.
            if (!string.IsNullOrEmpty(listingVirtualTour4))
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VirtualTourLink) && m.ListingMediaOrder == 4).FirstOrDefault();
                if (listingMedia == null)
                    listingMedia = new ListingMedia { Listing = CurrentListing, Media = new Media() };
                listingMedia.ListingMediaOrder = 4;
                listingMedia.ShowOnline = listingVirtualTourShowOnline4;
                listingMedia.Media.MediaType = ralmeVio.Data.MediaType.VirtualTourLink;
                listingMedia.Media.MediaUrl = listingVirtualTour4;
            }
            else
            {
                ListingMedia listingMedia = CurrentListing.ListingMedias.Select(lm => lm).Where(m => m.Media.MediaType.Equals(ralmeVio.Data.MediaType.VirtualTourLink) && m.ListingMediaOrder == 4).FirstOrDefault();
                if (listingMedia != null)
                {
                    Media media = listingMedia.Media;
                    Factory<calviNoDataContext>.Remove(listingMedia);
                    if (media != null)
                        Factory<calviNoDataContext>.Remove(media);
                }
            }

            // If the enhanced tour repeater is not on the page, only the fixed slots above are
            // saved.
            Repeater rptEnhancedVirtualTours = (Repeater)Helper.FindControlRecursive(Page, "rptEnhancedVirtualTours");
            if (rptEnhancedVirtualTours != null)
            {
                foreach (RepeaterItem item in rptEnhancedVirtualTours.Items)
                {
                    HiddenField hidEnhancedVirtualTourId = (HiddenField)Helper.FindControlRecursive(item, "hidEnhancedVirtualTourId");
                    TextBox txtEnhancedVirtualTourLink = (TextBox)Helper.FindControlRecursive(item, "txtEnhancedVirtualTourLink");
                    CheckBox chkShowEnhancedVirtualTourOnline = (CheckBox)Helper.FindControlRecursive(item, "chkShowEnhancedVirtualTourOnline");

                    // The same rules as for enhanced videos apply: ID "0" or empty plus a link
                    // creates a row, and any other case goes through the ID lookup below.
                    if ((hidEnhancedVirtualTourId.Value == "0" || string.IsNullOrEmpty(hidEnhancedVirtualTourId.Value)) && !string.IsNullOrEmpty(txtEnhancedVirtualTourLink.Text))
                    {
                        Media newMedia = new Media
                        {
                            MediaDescription = "Virtual Tour",
                            MediaSource = MediaSource.LinkedIn,
                            MediaType = ralmeVio.Data.MediaType.VirtualTourLink,
                            MediaUrl = txtEnhancedVirtualTourLink.Text
                        };

                        // The order is offset by 5 so enhanced tours come after the four fixed
                        // tour orders 1 to 4. For example, item 0 gets order 5 and item 2 gets
                        // order 7.
                        ListingMedia newListingMedia = new ListingMedia { Listing = CurrentListing, Media = newMedia, ListingMediaOrder = 5 + item.ItemIndex, ShowOnline = chkShowEnhancedVirtualTourOnline.Checked };
                    }
                    else
                    {
                        int result;
                        ListingMedia existingListingMedia = null;
                        // A non-numeric hidden value leaves existingListingMedia null, so that
                        // repeater item is neither updated nor removed.
                        if (int.TryParse(hidEnhancedVirtualTourId.Value, out result))
                            existingListingMedia = ListingMedia.GetListingMediaByMediaID(int.Parse(hidEnhancedVirtualTourId.Value), false);

                        // A row found by ID is kept only if CurrentListing.ListingMedias already
                        // contains it, which stops this form from changing media attached to
                        // another listing.
                        if (existingListingMedia != null && !CurrentListing.ListingMedias.Contains(existingListingMedia))
                            existingListingMedia = null;

                        if (existingListingMedia != null)
                            if (existingListingMedia.Media != null)
                            {
                                // A non-empty link rewrites the URL and visibility in place; an
                                // empty one deletes the row and then its Media.
                                if (!string.IsNullOrEmpty(txtEnhancedVirtualTourLink.Text))
                                {
                                    existingListingMedia.Media.MediaUrl = txtEnhancedVirtualTourLink.Text;
                                    existingListingMedia.ShowOnline = chkShowEnhancedVirtualTourOnline.Checked;
                                }
                                else
                                {
                                    Media old = existingListingMedia.Media;
                                    Factory<calviNoDataContext>.Remove(existingListingMedia);
                                    Factory<calviNoDataContext>.Remove(old);
                                }
                            }
                    }
                }
            }
        }
    }
}
