/*
 * Handles the postbacks of the listing edit form. The location lists cascade from state to region
 * to town to zip, and each level rebinds the levels below it from Aux data, which is looked up by
 * name and site. The chosen zip is copied into txtZipCode. The price checkboxes switch between the
 * single, range and call-for-price fields. Popups let an administrator add eligible towns to the
 * selected region, or request a new town by email, and both send a notification. Coordinates come
 * either from the typed latitude and longitude or from the configured Google geocoder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Configuration;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Resolves the chosen state by its name within this site.
            var state = Aux.GetEntityByName<State>(((DropDownList)sender).SelectedValue, SiteId);

            // If the state is found, regions rebind to its counties and towns are rebuilt from the
            // cities of every listed county. If it is not found, both lists rebind without a
            // parent.
            if (state != null)
            {
                var region = FindControl("ddlRegion");
                if (region != null && region is DropDownList)
                    BindDropDownFromAux<County>("YesNo", (DropDownList)region, ((Aux)state).Id, SiteId);

                var town = FindControl("ddlTown");
                if (town != null && town is DropDownList)
                {
                    // Towns are gathered across all counties and then sorted. For example, county
                    // A with cities X and Z and county B with city Y give X, Y, Z.
                    var list = new List<Aux>();
                    ((DropDownList)town).Items.Clear();
                    // Walks the region items that were just rebound. The entry with an empty value
                    // is skipped.
                    foreach (ListItem item in ((DropDownList)region).Items)
                    {
                        if (!String.IsNullOrEmpty(item.Value))
                        {
                            var select = Aux.GetEntityByName<County>(item.Value, SiteId);
                            var _return = Aux.List<City>((Aux)select, SiteId);
                            list.AddRange(_return);
                        }
                    }
                    // Sorting uses the raw Aux Name. The resulting items carry the localized YesNo
                    // string as both Value and Text.
                    list = (from x in list
                            orderby x.Name
                            select x).ToList();
                    ((DropDownList)town).Items.AddRange((from l in list
                                                         select new ListItem { Value = syriVoResourceManager.GetString("YesNo", l.Name), Text = syriVoResourceManager.GetString("YesNo", l.Name) }).ToArray());
                    ((DropDownList)town).Items.Insert(0, new ListItem("", ""));
                }
            }
            else
            {
                BindDropDownFromAux<County>("YesNo", "ddlRegion");
                BindDropDownFromAux<City>("YesNo", "ddlTown");
            }
            // This runs in both branches, so the zip choices are rebound with parent -1 on every
            // state change.
            BindRadioButtonListFromAux<Zip>("YesNo", "chkZip", -1);
        }

        protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This is the same cascade one level down: the cities of the chosen county, or
            // unfiltered cities if none is found, followed by the zip reset.
            var region = Aux.GetEntityByName<County>(((DropDownList)sender).SelectedValue, SiteId);
            if (region != null)
            {                
               BindDropDownFromAux<City>("YesNo", "ddlTown", ((Aux)region).Id);
            }
            else
               BindDropDownFromAux<City>("YesNo", "ddlTown");

            BindRadioButtonListFromAux<Zip>("YesNo", "chkZip", -1);
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the ddlTown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void ddlTown_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The zip list rebinds only when the town resolves, but the typed zip code is cleared
            // in either case.
            var town = Aux.GetEntityByName<City>(((DropDownList)sender).SelectedValue, SiteId);
            if (town != null)
                BindRadioButtonListFromAux<Zip>("YesNo", "chkZip", ((Aux)town).Id);

            SetControlValue("txtZipCode", String.Empty);
        }

        /// <summary>
        /// Handles the OnSelectedIndexChanged event of the chkZip control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void chkZip_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the chosen zip into the text box, then cancels the popup extender so the zip
            // popup closes.
            SetControlValue("txtZipCode", ((RadioButtonList)sender).SelectedValue);

            var popup = (PopupControlExtender)Helper.FindControlRecursive(Page, "popupExt");
            popup.Cancel();
        }

        /// <summary>
        /// Handles the OnCheckedChanged event of the chkPriceRangeListing control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void chkPriceRangeListing_CheckedChanged(object sender, EventArgs e)
        {
            ListingPriceRange(((CheckBox)sender).Checked);
        }

        /// <summary>
        /// Shows the single price or the price range fields
        /// </summary>
        /// <param name="isPriceRange">The is price range.</param>
        private void ListingPriceRange(bool isPriceRange)
        {
            // When isPriceRange is true, the low and high fields show and the single price is
            // hidden; when it is false, the reverse happens.
            Extensions.ShowHide("litListingPrice", this, !isPriceRange);
            Extensions.ShowHide("txtListingPrice", this, !isPriceRange);
            Extensions.ShowHide("litListingLowPrice", this, isPriceRange);
            Extensions.ShowHide("txtListingLowPrice", this, isPriceRange);
            Extensions.ShowHide("litListingPriceHigh", this, isPriceRange);
            Extensions.ShowHide("txtListingHighPrice", this, isPriceRange);
        }

        /// <summary>
        /// Handles the CheckChanged event of the chkCallForPrice control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void chkCallForPrice_CheckChanged(object sender, EventArgs e)
        {
            CallForPrice(((CheckBox)sender).Checked);
        }

        /// <summary>
        /// Shows or hides the price fields for call for price
        /// </summary>
        /// <param name="callForPrice">The is Call For Price.</param>
        private void CallForPrice(bool callForPrice)
        {
            // The range checkbox state is read before the box may be hidden, so the fields below
            // still follow it. A missing checkbox counts as unticked.
            var chkPriceRangeListing = (CheckBox)Helper.FindControlRecursive(this, "chkPriceRangeListing");
            var chkPriceRange = chkPriceRangeListing != null ? chkPriceRangeListing.Checked : false;

            if (chkPriceRangeListing != null)
                chkPriceRangeListing.Visible = !callForPrice;

            // When callForPrice is true, all six fields are hidden. When it is false, the range
            // fields show if range is ticked, and the single price shows otherwise.
            Extensions.ShowHide("litListingPrice", this, !callForPrice && !chkPriceRange);
            Extensions.ShowHide("txtListingPrice", this, !callForPrice && !chkPriceRange);
            Extensions.ShowHide("litListingLowPrice", this, !callForPrice && chkPriceRange);
            Extensions.ShowHide("txtListingLowPrice", this, !callForPrice && chkPriceRange);
            Extensions.ShowHide("litListingPriceHigh", this, !callForPrice && chkPriceRange);
            Extensions.ShowHide("txtListingHighPrice", this, !callForPrice && chkPriceRange);

        }

        /// <summary>
        /// Handles the OnClick event of the lnkSaveAndAddPhotos control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void lnkSaveAndAddPhotos_Click(object sender, EventArgs e)
        {
            // The string names the step that follows the save, and it is passed to
            // SaveListingClick.
            SaveListingClick("Photos");
        }

        /// <summary>
        /// Handles the OnClick event of the lnkSaveAndAddFiles control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void lnkSaveAndAddFiles_Click(object sender, EventArgs e)
        {
            SaveListingClick("Files");
        }

        protected void lnkSaveAndAddFloorplans_Click(object sender, EventArgs e)
        {
            SaveListingClick("Floorplans");
        }

        /// <summary>
        /// Opens the new-towns popup for the selected region, and does nothing unless all seven
        /// controls are found.
        /// </summary>
        protected void lnkAddNewTowns_Click(object sender, EventArgs e)
        {
            DropDownList ddlRegion = (DropDownList)Helper.FindControlRecursive(this.Page, "ddlRegion");
            Repeater rptPopupNewTowns = (Repeater)FindControl("rptPopupNewTowns");
            ModalPopupExtender mpeNewTowns = (ModalPopupExtender)FindControl("mpeNewTowns");
            Literal ltPopupNewTownsTitle = (Literal)FindControl("ltPopupNewTownsTitle");
            LinkButton lnkAddSelectedTowns = (LinkButton)FindControl("lnkAddSelectedTowns");
            Panel pnlNewTowns_TownsList = (Panel)FindControl("pnlNewTowns_TownsList");
            Panel pnlNewTowns_NoTownsFound = (Panel)FindControl("pnlNewTowns_NoTownsFound");

            if (ddlRegion != null && ltPopupNewTownsTitle != null && mpeNewTowns != null && rptPopupNewTowns != null 
                && lnkAddSelectedTowns != null && pnlNewTowns_TownsList != null && pnlNewTowns_NoTownsFound != null)
            {
                // The title is the localized AddNewTowns text, a hyphen, and the region name.
                ltPopupNewTownsTitle.Text = String.Format("{0} - {1}", syriVoResourceManager.GetString("Admin_EditListing", "AddNewTowns"), ddlRegion.SelectedValue);
              
                List<string> listTowns = Aux.ListEligibleCityNames(ddlRegion.SelectedValue, SiteId);
                // With no eligible towns, the no-towns panel shows and the add button is hidden.
                // Otherwise the repeater is bound and shown.
                if (listTowns.Count == 0)
                {
                    pnlNewTowns_NoTownsFound.Visible = true;
                    pnlNewTowns_TownsList.Visible = false;
                    lnkAddSelectedTowns.Visible = false;
                }
                else
                {
                    rptPopupNewTowns.DataSource = listTowns;
                    rptPopupNewTowns.DataBind();
                    pnlNewTowns_NoTownsFound.Visible = false;
                    pnlNewTowns_TownsList.Visible = true;
                    lnkAddSelectedTowns.Visible = true;
                }

                mpeNewTowns.Show();
            }
        }

        protected void lnkPopupNewTownsClose_Click(object sender, EventArgs e)
        {
            ModalPopupExtender mpeNewTowns = (ModalPopupExtender)FindControl("mpeNewTowns");

            if (mpeNewTowns != null)
            {
                mpeNewTowns.Hide();
            }
        }

        /// <summary>
        /// Inserts each ticked town for the selected region, emails a summary, rebinds the towns
        /// and resets the zips, then closes the popup.
        /// </summary>
        protected void lnkAddSelectedTowns_Click(object sender, EventArgs e)
        {
            Repeater rptPopupNewTowns = (Repeater)FindControl("rptPopupNewTowns");
            ModalPopupExtender mpeNewTowns = (ModalPopupExtender)FindControl("mpeNewTowns");
            DropDownList ddlRegion = (DropDownList)Helper.FindControlRecursive(this.Page, "ddlRegion");
            DropDownList ddlTown = (DropDownList)Helper.FindControlRecursive(this.Page, "ddlTown");
            RadioButtonList chkZip = (RadioButtonList)Helper.FindControlRecursive(this.Page, "chkZip");

            if (rptPopupNewTowns != null && mpeNewTowns != null && ddlRegion != null && ddlTown != null 
                && chkZip != null)
            {
                string newCities = String.Empty;
                foreach (RepeaterItem item in rptPopupNewTowns.Items)
                {
                    CheckBox chkNewTown = (CheckBox)item.FindControl("chkNewTown");
                    if (chkNewTown != null && chkNewTown.Checked)
                    {
                        //Insert Aux Values
                        Aux.InsertCityForSite(chkNewTown.Text, ddlRegion.SelectedValue, SiteId);
                        // Names are joined with "; ", and the trailing separator is cut off below,
                        // so "A; B; " becomes "A; B".
                        newCities = newCities + chkNewTown.Text + "; ";
                    }
                }

                if (!String.IsNullOrEmpty(newCities))
                    newCities = newCities.Substring(0, newCities.Length - 2);

                //Spread the news
                var currentSite = CMS.Data.Entities.Site.GetSiteById(SiteId);
                var emailFrom = AdministrationModule.CurrentUser.CurrentUser.Email;
                var emailBccERS = ConfigurationManager.AppSettings["GlobalEmailBcc"];
                var emailSubject = currentSite.Name + " - Administration - Edit Listing: Add New Town";
                var emailBody = EmailUtilities.EmailMainHtml(RewriterUrlUtil.GetFullBasePath(),
                                              String.Format("Site: {0}<br />Added By: {1} {2}<br /><br />Added Town(s): {3}<br />Added for Region: {4}",
                                                               currentSite.Name, AdministrationModule.CurrentUser.CurrentUser.FirstName,
                                                               AdministrationModule.CurrentUser.CurrentUser.LastName, newCities, ddlRegion.SelectedValue), null);
                EmailUtilities.SendEmail(emailFrom, emailBccERS, emailSubject, emailBody);

                // The region is resolved again by name so the rebound town list includes the towns
                // just inserted.
                var selectedCounty = Aux.GetEntityByName<County>(ddlRegion.SelectedValue, SiteId);
                BindDropDownFromAux<City>("YesNo", ddlTown, ((Aux)selectedCounty).Id);
                BindRadioButtonListFromAux<Zip>("YesNo", chkZip, -1);
                mpeNewTowns.Hide();
            }
        }

        /// <summary>
        /// Emails a request for the typed town name and region. On success it shows an alert,
        /// clears the text and hides the popup. On failure it logs the error, shows an error alert
        /// and leaves the popup open with the text kept.
        /// </summary>
        protected void lnkRequestNewTown_SendRequest_Click(object sender, EventArgs e)
        {
            TextBox txtRequestNewTown_TownName = (TextBox)FindControl("txtRequestNewTown_TownName");
            ModalPopupExtender mpeRequestNewTown = (ModalPopupExtender)FindControl("mpeRequestNewTown");
            DropDownList ddlRegion = (DropDownList)Helper.FindControlRecursive(this.Page, "ddlRegion");
            UpdatePanel upPopupNewTowns = (UpdatePanel)FindControl("upPopupNewTowns");

            if (txtRequestNewTown_TownName != null && mpeRequestNewTown != null && ddlRegion != null && upPopupNewTowns != null)
            {
                //Spread the news
                var currentSite = CMS.Data.Entities.Site.GetSiteById(SiteId);
                var emailFrom = AdministrationModule.CurrentUser.CurrentUser.Email;
                var emailBccERS = ConfigurationManager.AppSettings["GlobalEmailBcc"];
                var emailSubject = currentSite.Name + " - Administration - Edit Listing: Request New Town";
                var emailBody = EmailUtilities.EmailMainHtml(RewriterUrlUtil.GetFullBasePath(),
                                              String.Format("Site: {0}<br />Requested By: {1} {2}<br /><br />Requested Town: {3}<br />Requested for Region: {4}",
                                                               currentSite.Name, AdministrationModule.CurrentUser.CurrentUser.FirstName,
                                                               AdministrationModule.CurrentUser.CurrentUser.LastName, txtRequestNewTown_TownName.Text, ddlRegion.SelectedValue), null);

                try
                {
                    EmailUtilities.SendEmail(emailFrom, emailBccERS, emailSubject, emailBody);
                    ScriptManager.RegisterStartupScript(upPopupNewTowns, upPopupNewTowns.GetType(), "sendEmailOK", "alert('" + syriVoResourceManager.GetString("Messages", "Sent_succesfully") + "');", true);
                    txtRequestNewTown_TownName.Text = String.Empty;
                    mpeRequestNewTown.Hide();
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error(ex);
                    ScriptManager.RegisterStartupScript(upPopupNewTowns, upPopupNewTowns.GetType(), "sendEmailBAD", "alert('" + syriVoResourceManager.GetString("Error", "Error_processing_request") + "');", true);
                }
            }
        }

        /// <summary>
        /// Fills the address coordinates. Typed values are used only when both boxes parse as
        /// doubles; otherwise the full address is geocoded. Any exception is logged and not
        /// rethrown.
        /// </summary>
        private void MapCoordinate(Address address)
        {
            try
            {
                TextBox txtLatitudeId = (TextBox)this.FindControl("txtLatitude");
                TextBox txtLongitudeId = (TextBox)this.FindControl("txtLongitude");
                double latitude = 0;
                double longitude = 0;
                if (txtLatitudeId != null && txtLongitudeId != null && !String.IsNullOrEmpty(txtLatitudeId.Text) &&
                    !String.IsNullOrEmpty(txtLongitudeId.Text) && double.TryParse(txtLatitudeId.Text, out latitude) &&
                    double.TryParse(txtLongitudeId.Text, out longitude))
                {
                    address.Latitude = latitude;
                    address.Longitude = longitude;
                }
                else
                {
                    // Reads the GoogleMapKey, googleUri and outputType application settings.
                    string googleKey = ConfigurationManager.AppSettings["GoogleMapKey"].ToString();
                    string googleUri = ConfigurationManager.AppSettings["googleUri"].ToString();
                    string googleOutputType = ConfigurationManager.AppSettings["outputType"].ToString();

                    string address1 = string.Format("{0}", address.GetFullAddress);
                    var coordinate = ralmeVio.Components.Geocoding.GoogleMapGeocode.GetCoordinates(address1, googleKey, googleUri, googleOutputType);

                    address.Latitude = (double)(Decimal)coordinate.Latitude;
                    address.Longitude = (double)(Decimal)coordinate.Longitude;
                }
            }
            catch (Exception ex)
            {
                ObjectDumper.Info($"Error on Mapping coordinates for: {address.GetFullAddress};");
                ObjectDumper.Error(ex);
            }
        }
        /// <summary>
        /// Geocodes the address built as "street town, region zip" from the form and writes the
        /// result into the coordinate boxes.
        /// </summary>
        protected void lnkCoordinates_Click(object sender, EventArgs e)
        {
            TextBox txtStreetName = (TextBox)this.FindControl("txtStreetName");
            DropDownList ddlTown = (DropDownList)this.FindControl("ddlTown");
            DropDownList ddlRegion = (DropDownList)this.FindControl("ddlRegion");
            TextBox txtZipCode = (TextBox)this.FindControl("txtZipCode");

            TextBox txtLatitudeId = (TextBox)this.FindControl("txtLatitude");
            TextBox txtLongitudeId = (TextBox)this.FindControl("txtLongitude");

            string googleKey = ConfigurationManager.AppSettings["GoogleMapKey"].ToString();
            string googleUri = ConfigurationManager.AppSettings["googleUri"].ToString();
            string googleOutputType = ConfigurationManager.AppSettings["outputType"].ToString();

            string addressRequested = string.Format("{0} {1}, {2} {3}", txtStreetName.Text, ddlTown.SelectedValue, ddlRegion.SelectedValue, txtZipCode.Text);
            var coordinate = ralmeVio.Components.Geocoding.GoogleMapGeocode.GetCoordinates(addressRequested, googleKey, googleUri, googleOutputType);

            // A zero component leaves that box unchanged, so a value that is already in the box
            // stays.
            if (coordinate.Latitude != 0)
                txtLatitudeId.Text = coordinate.Latitude.ToString();
            if (coordinate.Longitude != 0)
                txtLongitudeId.Text = coordinate.Longitude.ToString();
        }
    }
}
