/*
 * Code-behind for the listing edit page: it loads the form, manages the virtual-tour and video
 * link lists, and turns a save click into a stored listing. Page_Load binds every choice list
 * before LoadValues fills the form, so stored values can be selected. It then shows or hides
 * controls based on whether the listing already exists and on its status. A save click calls
 * CreateListingObject to copy each form section onto CurrentListing, inserts or saves it, and
 * redirects. The Foreclose/Short Sale flags take a ViewState override first and otherwise fall
 * back to the site's configured MLS system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.Web;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.CMS;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {
        /// <summary>
        /// Runs on every request, including postbacks; the one-time form loading sits inside the
        /// IsPostBack check, while the visibility rules and the default tab are applied each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A new listing is of a type chosen first (rblListingType): without a type the property knows, the
            // type is asked for.
            int listingType;
            if (CurrentListing.Id == 0 && (!int.TryParse(Request.QueryString["rblListingType"], out listingType) || Data.Entities.PropertyType.GetByPropertyTypeId(listingType) == null))
            {
                // Sends the user to NewListing.aspx to pick a type; the return stops the rest of
                // Page_Load from running on a page that is being left.
                ralmeVio.Web.ResponseRedirectUtils.ResponseRedirect(string.Format("NewListing.aspx?SiteId={0}", RewriteUrlHelper.SiteID), false);
                return;
            }

            if (!Page.IsPostBack)
            {
                // On submit, walks the parent window's frames and makes each FCKeditor instance
                // copy its content into its linked field, so the posted form carries the editor
                // text.
                Page.ClientScript.RegisterOnSubmitStatement(Page.GetType(), "AjaxHack", "for ( var i = 0; i < parent.frames.length; ++i ) if ( parent.frames[i].FCK ) parent.frames[i].FCK.UpdateLinkedField();");
                // Does the same for CKEditor instances through updateElement; both statements are
                // registered so either editor in a frame is flushed before posting.
                Page.ClientScript.RegisterOnSubmitStatement(Page.GetType(), "CKAjaxHack", "for ( var i = 0; i < parent.frames.length; ++i ) if ( parent.frames[i].CKEDITOR ) parent.frames[i].CKEDITOR.updateElement();");
                // Lists must be filled before LoadValues, or a stored value that is not yet a list
                // item cannot be selected.
                LoadDropDownsValues();
                LoadValues();

                Control trFS = Helper.FindControlRecursive(this.Page, "trForecloseShortSale");
                // The Foreclose/Short Sale row is shown only when both ShowForeclose and
                // ShowShortSale are true.
                if (trFS != null) trFS.Visible = (ShowForeclose && ShowShortSale);
                DropDownList ddlTown = (DropDownList)Helper.FindControlRecursive(this.Page, "ddlTown");
                // Reads the town that LoadValues has just selected and looks it up as a City by
                // name for the site; zip codes are bound for that city only, and if no city
                // matches, chkZip is left unbound.
                City c = Aux.GetEntityByName<City>(ddlTown.SelectedValue, SiteId);
                if (c != null)
                    BindRadioButtonListFromAux<Zip>("YesNo", "chkZip", c.Id);
                Repeater rptEnhancedVirtualTour = (Repeater)Helper.FindControlRecursive(this.Page, "rptEnhancedVirtualTours");
                LoadEnhancedVirtualTours(rptEnhancedVirtualTour);

                Repeater rptEnhancedVideoListing = (Repeater)Helper.FindControlRecursive(this.Page, "rptEnhancedVideoListings");
                LoadEnhancedVideoListings(rptEnhancedVideoListing);
            }
            // An existing listing that is no longer a draft loses the Save Draft link; new
            // listings and drafts keep it.
            if (!ListingId.Equals(0) && !CurrentListing.Status.Equals(ListingStatus.Draft))
                ralmeVio.Web.Extensions.Hide("lnkSaveDraft", this);

            // Before the listing has an id, the photo, file and floorplan links are hidden and the
            // combined save-and-add links are offered; once it has an id, the reverse applies.
            if (ListingId.Equals(0))
            {
                ralmeVio.Web.Extensions.Hide("aGeneralPhotos", this);
                ralmeVio.Web.Extensions.Hide("aGeneralFiles", this);
                ralmeVio.Web.Extensions.Hide("aGeneralFloorplans", this);
            }
            else
            {
                ralmeVio.Web.Extensions.Hide("lnkGeneralSaveAndAddPhotos", this);
                ralmeVio.Web.Extensions.Hide("lnkGeneralSaveAndAddFiles", this);
                ralmeVio.Web.Extensions.Hide("lnkGeneralSaveAndAddFloorplans", this);
            }
            ((AdministrationPageBase)Page).AddCompositeScript("syriVo-Validator");
            // Because this runs during Load, a click handler that later calls ShowTab (such as the
            // Add links, which choose Details) overrides the Tab value from the query string.
            LoadDefaultScreen();
        }

        private void LoadDefaultScreen()
        {
            // With no Tab parameter, the page stays on whatever tab the markup shows by default.
            if (!string.IsNullOrEmpty(Request.QueryString["Tab"]))
            {
                ShowTab(Request.QueryString["Tab"]);
            }
        }

        protected void LoadDropDownsValues()
        {
            BindPropertySubType("ddlPropertySubTypes");
            BindEnum("ddlStatus", typeof(ListingStatus));
            BindEnum("ddlExposure", typeof(ExposureType));
            // Puts a blank item at index 0 after the enum values are bound, so an exposure can be
            // left unset; it must follow BindEnum, which fills the list first.
            InsertItemToDropDown("ddlExposure", 0, new ListItem(""));
            BindAgent("ddlListingAgent");
            BindAgent("ddlCoListingAgent");
            BindAgent("ddlSellingAgent");
            BindOffice("ddlListingOffice");
            //##localization##
            this.BindDropDownFromAux<SchoolDistrict>("SchoolDistrict", "ddlSchoolDistrict");
            this.BindDropDownFromAux<StreetDir>("StreetDir", "ddlStreetDir");
            this.BindDropDownFromAux<StreetSfx>("StreetSfx", "ddlStreetSfx");
            // The region, state, town, zip and zoning lists all pass "YesNo" as their first
            // argument rather than an entity-specific name.
            this.BindDropDownFromAux<County>("YesNo", "ddlRegion");
            this.BindStateFromAux<County>("YesNo", "ddlState");
            this.BindDropDownFromAux<City>("YesNo", "ddlTown");
            this.BindDropDownFromAux<Zip>("YesNo", "ddlZip");
            this.BindDropDownFromAux<Zoning>("YesNo", "ddlZoning");
            this.BindDropDownFromAux<PropertyStyle>("PropertyStyle", "ddlStyle");
            this.BindDropDownFromAux<NrOfFamilies>("YesNo", "ddlNrOfFamilies");
            this.BindDropDownFromAux<DetAtt>("DetAtt", "ddlDetAtt");
            this.BindDropDownFromAux<DiningRoom>("DiningRoom", "ddlDiningRoom");
            this.BindDropDownFromAux<BasementType>("BasementType", "ddlBasement");
            this.BindDropDownFromAux<FinishedBsmt>("FinishedBsmt", "ddlFinishedBsmt");
            this.BindDropDownFromAux<GarageType>("DetAtt", "ddlGarageType");
            this.BindDropDownFromAux<Driveway>("Driveway", "ddlDriveway");
            this.BindDropDownFromAux<PoolType>("PoolType", "ddlPool");
            this.BindDropDownFromAux<HeatingType>("HeatingType", "ddlHeat");
            this.BindDropDownFromAux<HeatingTypeFuel>("HeatingTypeFuel", "ddlFuel");
            this.BindDropDownFromAux<CoolingType>("CoolingType", "ddlAC");
            this.BindDropDownFromAux<Water>("Water", "ddlWater");
            this.BindDropDownFromAux<Sewer>("Sewer", "ddlSewer");
            this.BindDropDownFromAux<OpenPrivateOrCMA>("OpenPrivateOrCMA", "ddlOpenPrivateOrCMA");
            this.BindDropDownFromAux<GasType>("GasType", "ddlGas");
            this.BindDropDownFromAux<ElectricType>("ElectricType", "ddlElectric");
            this.BindCheckboxListFromAux<RentalType>("RentalType", "chkRentalType");
            this.BindDropDownFromAux<Lease>("Lease", "ddlLease");
            this.BindDropDownFromAux<TypeOwnership>("TypeOwnership", "ddlTypeOwnership");
            this.BindDropDownFromAux<PavedUnpaved>("PavedUnpaved", "ddlPavedUnpaved");
            this.BindDropDownFromAux<WoodedCleared>("WoodedCleared", "ddlWoodedCleared");
            this.BindDropDownFromAux<LevelRolling>("LevelRolling", "ddlLevelRolling");
            this.BindDropDownFromAux<TypeSale>("TypeSale", "ddlTypeSale");
            this.BindDropDownFromAux<BusinessType>("BusinessType", "ddlBusinessType");
            this.BindDropDownFromAux<SaleRent>("SaleOrRent", "ddlSaleOrRent");
            this.BindDropDownFromAux<PropertyTypeOther>("PropertyTypeOther", "ddlPropertyType");
            // The three BankPrivate lists share one source, so each offers the same choices.
            this.BindDropDownFromAux<BankPrivate>("BankPrivate", "ddlBankPrivate1");
            this.BindDropDownFromAux<BankPrivate>("BankPrivate", "ddlBankPrivate2");
            this.BindDropDownFromAux<BankPrivate>("BankPrivate", "ddlBankPrivate3");
            this.BindDropDownFromAux<Carpet>("Carpet", "ddlCarpet");
            BindYesNo("ddlGovernmentApprovalPending");
            BindYesNo("ddlPlanningBoardApproved");
            BindYesNo("ddlOwnerWillSubordinate");
            BindYesNo("ddlPossibleSubdivisions");
            BindYesNo("ddlBoardHealthApproved");
            BindYesNo("ddlIngroundSprinklers");
            BindYesNo("ddlSeparateThermostat");
            BindYesNo("ddlInventoryIncluded");
            BindYesNo("ddlSepHotWaterHeater");
            BindYesNo("ddlPrivateEntrance");
            BindYesNo("ddlBylawsAttached");
            BindYesNo("ddlOwnerFinancing");
            BindYesNo("ddlBuildingPermit");
            BindYesNo("ddlVarianceNeeded");
            BindYesNo("ddlGarbageRemoval");
            BindYesNo("ddlLandCityWater");
            BindYesNo("ddlAgencyOffered");
            BindYesNo("ddlLandElectric");
            BindYesNo("ddlOptionToBuy");
            BindYesNo("ddlForeclosure");
            BindYesNo("ddlTennisCourt");
            BindYesNo("ddlLoadingDock");
            BindYesNo("ddlGroundCare");
            BindYesNo("ddlExclusions");
            BindYesNo("ddlLandSewer");
            BindYesNo("ddlFurnished");
            BindYesNo("ddlBulkhead");
            BindYesNo("ddlSkylight");
            BindYesNo("ddlElevator");
            BindYesNo("ddlPoolCare");
            BindYesNo("ddlLandGas");
            BindYesNo("ddlLockbox");
            BindYesNo("ddlWWCarpet");
            BindYesNo("ddlSurvey");
            BindYesNo("ddlPatio");
            BindYesNo("ddlCable");
            BindYesNo("ddlFence");
            BindYesNo("ddlWell");
            BindYesNo("ddlRefrigerator");
            BindYesNo("ddlDishWasher");
            BindYesNo("ddlWasher");
            BindYesNo("ddlDryer");
            BindYesNo("ddlStoves");
            BindYesNo("ddlDeck");
            BindYesNo("ddlPorch");
            // These three lists use BindYes instead of BindYesNo.
            BindYes("ddlDenFamilyRoom");
            BindYes("ddlOffice");
            BindYes("ddlAttic");
            //##EndLocalization##
        }

        /// <summary>
        /// this method will load the listing media objects base on the listing id
        /// No need to pass the MediaType, the method will pass MediaType=VirtualTour
        /// </summary>
        protected void LoadEnhancedVirtualTours(Repeater rptEnhancedVirtualTour)
        {
            if (rptEnhancedVirtualTour != null)
            {
                // Media whose source is embedded code are left out, so the repeater lists only the
                // non-embed tours; with a null repeater nothing is bound.
                rptEnhancedVirtualTour.DataSource = (from lm in ListingMedia.GetListingMediaList(this.ListingId, MediaType.VirtualTour) where lm.Media.MediaSource != MediaSource.EmbededCode select lm).ToList();
                rptEnhancedVirtualTour.DataBind();
            }
        }

        /// <summary>
        /// save virtual tours when user click +Virtual Tour link
        /// </summary>
        protected void lnkAddEnhancedVirtualTour_Click(object sender, EventArgs e)
        {
            // Rebuilds the repeater's data from its current rows so the links typed since the last
            // bind survive the rebind.
            Repeater rptEnhancedVirtualTour = (Repeater)Helper.FindControlRecursive(this.Page, "rptEnhancedVirtualTours");
            List<ListingMedia> listingMediaList = new List<ListingMedia>();
            foreach (RepeaterItem listingMediaItems in rptEnhancedVirtualTour.Items)
            {
                HiddenField hidEnhancedVirtualTourId = (HiddenField)Helper.FindControlRecursive(listingMediaItems, "hidEnhancedVirtualTourId");
                // A row with an empty hidden id is dropped.
                if (!string.IsNullOrEmpty(hidEnhancedVirtualTourId.Value))
                {
                    if (hidEnhancedVirtualTourId.Value != "0")
                    {
                        // A nonzero id is reloaded from the store by media id, so any change typed
                        // into that row's text box is replaced by the stored record; int.Parse
                        // throws if the hidden value is not a number.
                        ListingMedia lm = ListingMedia.GetListingMediaByMediaID(int.Parse(hidEnhancedVirtualTourId.Value));
                        if (lm != null)
                            listingMediaList.Add(lm);
                    }
                    else
                    {
                        // An id of "0" marks a row not yet stored; it is kept only when its link
                        // box has text, as a new Url-sourced virtual tour on the current listing.
                        TextBox txtEnhancedVirtualTourLink = (TextBox)Helper.FindControlRecursive(listingMediaItems, "txtEnhancedVirtualTourLink");
                        if (!string.IsNullOrEmpty(txtEnhancedVirtualTourLink.Text))
                        {
                            ListingMedia lm = new ListingMedia { ListingId = CurrentListing.Id, Media = new Data.Entities.Media { MediaUrl = txtEnhancedVirtualTourLink.Text, MediaType = MediaType.VirtualTour, MediaSource = MediaSource.Url } };
                            listingMediaList.Add(lm);
                        }
                    }
                }
            }
            // Appends one blank row for the next link. For example, rows with ids "12", "0" with
            // text and "0" empty give three rows: media 12, the typed link and a fresh blank one.
            listingMediaList.Add(new ListingMedia { ListingId = 0, Media = new Data.Entities.Media { MediaType = MediaType.VirtualTour, MediaSource = MediaSource.Url } });
            rptEnhancedVirtualTour.DataSource = listingMediaList;
            rptEnhancedVirtualTour.DataBind();
            // Keeps the Details tab open after the postback instead of the default tab.
            ShowTab("Details");
        }

        /// <summary>
        /// this method will load the listing media objects base on the listing id
        /// No need to pass the MediaType, the method will pass MediaType=Video
        /// </summary>
        protected void LoadEnhancedVideoListings(Repeater rptEnhancedVideoListing)
        {
            if (rptEnhancedVideoListing != null)
            {
                // Same filter as the virtual tours: video media with an embedded-code source are
                // left out.
                rptEnhancedVideoListing.DataSource = (from lm in ListingMedia.GetListingMediaList(this.ListingId, MediaType.Video) where lm.Media.MediaSource != MediaSource.EmbededCode select lm).ToList();
                rptEnhancedVideoListing.DataBind();
            }
        }

        /// <summary>
        /// save video listings when user click +Video Listing link
        /// </summary>
        protected void lnkAddEnhancedVideoListing_Click(object sender, EventArgs e)
        {
            // Mirrors lnkAddEnhancedVirtualTour_Click for video links, using the video repeater's
            // hidden id and link controls.
            Repeater rptEnhancedVideoListing = (Repeater)Helper.FindControlRecursive(this.Page, "rptEnhancedVideoListings");
            List<ListingMedia> listingMediaList = new List<ListingMedia>();
            foreach (RepeaterItem listingMediaItems in rptEnhancedVideoListing.Items)
            {
                HiddenField hidEnhancedVideoListingId = (HiddenField)Helper.FindControlRecursive(listingMediaItems, "hidEnhancedVideoListingId");
                if (!string.IsNullOrEmpty(hidEnhancedVideoListingId.Value))
                {
                    if (hidEnhancedVideoListingId.Value != "0")
                    {
                        // A nonzero id reloads the stored record, discarding that row's edited
                        // text.
                        ListingMedia lm = ListingMedia.GetListingMediaByMediaID(int.Parse(hidEnhancedVideoListingId.Value));
                        if (lm != null)
                            listingMediaList.Add(lm);
                    }
                    else
                    {
                        TextBox txtEnhancedVideoListingLink = (TextBox)Helper.FindControlRecursive(listingMediaItems, "txtEnhancedVideoListingLink");
                        if (!string.IsNullOrEmpty(txtEnhancedVideoListingLink.Text))
                        {
                            // A new row becomes an unsaved Url-sourced video only if its link box
                            // is not empty.
                            ListingMedia lm = new ListingMedia { ListingId = CurrentListing.Id, Media = new Data.Entities.Media { MediaUrl = txtEnhancedVideoListingLink.Text, MediaType = MediaType.Video, MediaSource = MediaSource.Url } };
                            listingMediaList.Add(lm);
                        }
                    }
                }
            }
            // Adds the trailing blank row that the user fills in next.
            listingMediaList.Add(new ListingMedia { ListingId = 0, Media = new Data.Entities.Media { MediaType = MediaType.Video, MediaSource = MediaSource.Url } });
            rptEnhancedVideoListing.DataSource = listingMediaList;
            rptEnhancedVideoListing.DataBind();
            ShowTab("Details");
        }

        
        /// <summary>
        /// Whether or show the radio button for Foreclose and Short Sale
        /// </summary>
        public bool ShowForeclose
        {
            get
            {
                bool show = false;
                // A value set through the setter takes priority; a stored value that does not
                // parse leaves the result false.
                if (this.ViewState["ShowForeclose"] != null)
                    bool.TryParse(this.ViewState["ShowForeclose"].ToString(), out show);
                else
                {
                    // Without an override, the site's MlsId setting picks the MLS system. For
                    // example, "7" finds system 7 and uses its HasForecloseShortSale flag, while a
                    // missing or non-numeric setting gives false. This result is not written back
                    // to ViewState, so each read repeats the lookup.
                    string mlsId = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID, "MlsId");
                    int mls = -1;
                    if (int.TryParse(mlsId, out mls))
                    {
                        MlsSystem currentMls = MlsSystem.List().Where(m => m.Id == mls).FirstOrDefault();

                        // An unknown MLS id, or a null flag, yields false.
                        if (currentMls != null)
                            show = currentMls.HasForecloseShortSale.HasValue ? currentMls.HasForecloseShortSale.Value : false;
                             
                    }
                }
                return show;
            }
            set
            {
                // Stored in ViewState, so an override lasts across postbacks of this page.
                this.ViewState["ShowForeclose"] = value;
            }
        }

        /// <summary>
        /// Whether or show the radio button for Foreclose and Short Sale
        /// </summary>
        public bool ShowShortSale
        {
            get
            {
                bool show = false;
                // Same precedence as ShowForeclose: a ViewState override first, then the
                // configured MLS system.
                if (this.ViewState["ShowShortSale"] != null)
                    bool.TryParse(this.ViewState["ShowShortSale"].ToString(), out show);
                else
                {
                    string mlsId = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID, "MlsId");
                    int mls = -1;
                    if (int.TryParse(mlsId, out mls))
                    {
                        MlsSystem currentMls = MlsSystem.List().Where(m => m.Id == mls).FirstOrDefault();

                        if (currentMls != null)
                            show = currentMls.HasForecloseShortSale.HasValue ? currentMls.HasForecloseShortSale.Value : false;

                    }
                }
                return show;
            }
            set
            {
                this.ViewState["ShowShortSale"] = value;
            }
        }

        protected bool EnableEnhancedPrintFlyer
        {
            get
            {
                // Read fresh from the site settings on every access; there is no ViewState
                // override here.
                string enableEnhancedPrintFlyer = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("EnableEnhancedPrintFlyer");
                if (!string.IsNullOrEmpty(enableEnhancedPrintFlyer))
                    return bool.Parse(enableEnhancedPrintFlyer);
                else
                    return false;
            }
        }
        #region Save Listing
        protected void lnkAddListing_Click(object sender, EventArgs e)
        {
            SaveListingClick("General");
        }

        private void SaveListingClick(string showedTabId)
        {
            // Copies every form section onto CurrentListing first; if any section throws, the
            // exception leaves this method before anything is inserted or saved.
            CreateListingObject();

            // A normal save publishes a draft: Draft becomes Active, and any other status is kept
            // as chosen.
            if (CurrentListing.Status == ListingStatus.Draft)
            {
                CurrentListing.Status = ListingStatus.Active;
            }

            bool newInsert = false;
            // An id of 0 means the listing has never been stored, so it is inserted; otherwise the
            // existing record is saved.
            if (CurrentListing.Id == 0)
            {
                Listing.Insert(CurrentListing, this.SiteId);
                newInsert = true;
            }
            else
            {
                CurrentListing.Save(this.SiteId);
            }

            // Built with the singular EditListing.aspx and Tab=Photos, and used only by the
            // confirm script below.
            string redirectUrl = string.Format("EditListing.aspx?SiteId={0}&ListingId={1}&Tab={2}", RewriteUrlHelper.SiteID, CurrentListing.Id, "Photos");
            string redirectUrl2 = string.Format("EditListings.aspx?SiteId={0}", RewriteUrlHelper.SiteID);
            // A caller-supplied RedirectUrl replaces the listings page only when editing an
            // existing listing.
            if (!string.IsNullOrEmpty(RedirectUrl) && ListingId != 0)
                redirectUrl2 = RedirectUrl;
            if (newInsert)
            {
                ralmeVio.Web.ResponseRedirectUtils.ResponseRedirect(redirectUrl2, false);
                #region no photo message
                // The script asks whether to add photos unless the client-side
                // currentScreenWhenSave is already 'Photos', then navigates to the Photos tab or
                // to redirectUrl2.
                ScriptManager.RegisterStartupScript(Page, this.GetType(), "confirm", "var doit=false;if(currentScreenWhenSave!='Photos'){doit=confirm('Would you like to add photos?');}if(doit){window.location='" + redirectUrl + "';}else{window.location='" + redirectUrl2 + "';}", true);
                #endregion
            }
            else
                ralmeVio.Web.ResponseRedirectUtils.ResponseRedirect(redirectUrl2, false);


        }
        protected void lnkSaveDraft_Click(object sender, EventArgs e)
        {
            SaveDraftListingClick("General");
            
           
        }
       

        private void SaveDraftListingClick(string showedTabId)
        {
            CreateListingObject();
            // A draft save always sets Draft, whatever status the form held.
            CurrentListing.Status = ListingStatus.Draft;
            EnhancedListing enhancedListing = EnhancedListing.GetEnhancedListingBySiteId(CurrentListing, RewriteUrlHelper.SiteID);
            // An empty or "0" WebId is filled with the listing id. For example, listing 42 gets
            // "42"; a listing not yet inserted still has id 0 here, so it gets "0".
            if (string.IsNullOrEmpty(enhancedListing.WebId) || enhancedListing.WebId == "0")
                enhancedListing.WebId = CurrentListing.Id.ToString();

            // Insert or save follows the same rule as SaveListingClick, keyed on an id of 0.
            if (CurrentListing.Id == 0)
            {
                Listing.Insert(CurrentListing, this.SiteId);
            }
            else
            {
                CurrentListing.Save(this.SiteId);
            }

            // Returns to the edit page on the tab the caller passed (General from
            // lnkSaveDraft_Click).
            string redirectUrl = string.Format("EditListing.aspx?SiteId={0}&ListingId={1}&Tab={2}", RewriteUrlHelper.SiteID, CurrentListing.Id, showedTabId);
            ralmeVio.Web.ResponseRedirectUtils.ResponseRedirect(redirectUrl, false);
        }

        private void CreateListingObject()
        {
            // The section savers run in this fixed order against CurrentListing.
            try
            {
                SaveListing();
                SaveListingTaxes();
                SaveContractInformation();
                SaveMortgageInformation();
                SaveParticipants();
                SaveVideoListing();
                SaveVirtualTours();
                SaveEvents();
                SavePrices();
                SaveProperty();
                SaveAddress();
                SaveBuilding();
                SaveIncomes();
                SaveBusiness();
                SaveRooms();
                SaveFloors();
                SaveUtilities();
                SaveLot();
                SaveParking();
                SaveApprovals();
            }
            catch (Exception ex)
            {
                // Logs the failure with its exception and rethrows, so the calling save handler
                // stops before any insert, save or redirect.
                ObjectDumper.Error("Save Listing Error: ", ex);
                throw ex;
            }

        }

        #endregion

        private void SavePropertyWebsite(Control pwEditorForm)
        {
            CMS.Data.Entities.PropertyWebsite pw = null;
            // Looks up the property website by its own id when one is set, and falls back to the
            // listing and site pair if that finds nothing.
            if (this.PropertyWebsiteId > 0)
                pw = CMS.Data.Entities.PropertyWebsite.Get(PropertyWebsiteId);
            if (pw == null)
                pw = CMS.Data.Entities.PropertyWebsite.Get(ListingId, SiteId);
            // Copies the meta description, keywords and title from the editor form and saves; if
            // no property website is found, nothing changes.
            if (pw != null) {
                pw.MetaDescription = ralmeVio.Web.Extensions.GetValue<string>("txtMetaDescription", pwEditorForm);
                pw.MetaKeywords = ralmeVio.Web.Extensions.GetValue<string>("txtMetaKeywords", pwEditorForm);
                pw.MetaTitle = ralmeVio.Web.Extensions.GetValue<string>("txtMetaTitle", pwEditorForm);
                pw.Save();
            }
        }
    }
}
