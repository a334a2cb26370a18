/*
 * Fills the listing edit form from a Listing and its related data. That data covers tax and
 * expense figures, ten ordered income rows, approvals, participants by role, remarks by type,
 * media by order and type, open-house events, and contract, mortgage and business details. Each
 * value goes to SetControlValueEnable (or Web.Extensions.SetValue) with a control ID and a dotted
 * property path. Two page flags, ControlsEnabled and CanEditField, decide per field whether the
 * control stays editable. A few steps depend on earlier ones or on page state: the price-range and
 * call-for-price toggles read back checkboxes filled just before them, and a new listing
 * preselects the logged-in user as listing agent only on the first, non-postback request.
 */
using System;
using System.Linq;
using System.Web.UI;
using AjaxControlToolkit;
using ralmeVio.Administration;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.eResourceManager;
using ralmeVio.Files;
using ralmeVio.Log;
using FredCK.FCKeditorV2;
using AdministrationModule = ralmeVio.Administration.AdministrationModule;
using Button = System.Web.UI.WebControls.Button;
using CheckBox = System.Web.UI.WebControls.CheckBox;
using DropDownList = System.Web.UI.WebControls.DropDownList;
using Label = System.Web.UI.WebControls.Label;
using TextBox = System.Web.UI.WebControls.TextBox;
using ralmeVio.Web;
using System.Web.Configuration;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {


        /// <summary>
        /// Copies l into the edit form's controls. ListingName "0" counts as no name, so the label
        /// falls back to the numeric Id. Example: ListingName "0" with Id 4512 shows 4512 in
        /// lblMlsID, while ListingName "B-77" shows "B-77". The label's enabled state follows
        /// ControlsEnabled.
        /// </summary>
        private void LoadListingValues(Listing l)
        {
            // Listing ID
            if (l.ListingName != "0")
                SetControlValueEnable<Listing, string>("lblMlsID", l, "ListingName", ControlsEnabled);
            else
                SetControlValueEnable<Listing, string>("lblMlsID", l, "Id", ControlsEnabled);

            // For RETS-sourced listings the label is still filled above but is then hidden with
            // Web.Extensions.Hide. This check and the enhanced-listing lookup below read
            // CurrentListing rather than the parameter l.
            if (CurrentListing.ListingSource == ListingSource.RETS)
                Web.Extensions.Hide("lblMlsID", this);
            // Web ID
            EnhancedListing enhancedListing = EnhancedListing.GetEnhancedListingBySiteId(CurrentListing, RewriteUrlHelper.SiteID);
            // Picks the first usable source in order: the site's WebId, then ListingName, then Id,
            // treating both empty and "0" as missing. Example: WebId "0" and ListingName "C-19"
            // give "C-19", while WebId "" and ListingName "0" give the Id. Unlike the label above,
            // this field is gated by CanEditField.
            if (!string.IsNullOrEmpty(enhancedListing.WebId) && enhancedListing.WebId != "0")
                SetControlValueEnable<EnhancedListing, string>("txtWebID", enhancedListing, "WebId", CanEditField);
            else
            {
                if (!string.IsNullOrEmpty(l.ListingName) && l.ListingName != "0")
                    SetControlValueEnable<Listing, string>("txtWebID", l, "ListingName", CanEditField);
                else
                    SetControlValueEnable<Listing, string>("txtWebID", l, "Id", CanEditField);
            }
            // Listing Status
            SetControlValueEnable<Listing, bool?>("chkShowListingOnline", l, "ShowOnline", CanEditField);
            SetControlValueEnable<Listing, bool?>("chkHideFromZillow", l, "HideFromZillow", CanEditField);
            // Status and the list and expiration dates follow ControlsEnabled. The online and
            // HideFromZillow flags just above and the close date just below follow CanEditField,
            // so the two groups can be locked independently.
            SetControlValueEnable<Listing, ListingStatus>("ddlStatus", l, "Status", ControlsEnabled);
            SetControlValueEnable<Listing, DateTime?>("txtListingDate", l, "ListingDatesListDateTime", ControlsEnabled);
            SetControlValueEnable<Listing, DateTime?>("txtExpDate", l, "ListingDatesExpirationDateTime", ControlsEnabled);
            SetControlValueEnable<Listing, DateTime?>("txtListingDatesCloseDateTime", l, "ListingDatesCloseDateTime", CanEditField);
            //Days On Market
            SetControlValueEnable<Listing, decimal?>("txtDaysOnMarket", l, "DaysOnMarket", ControlsEnabled);
            //Listing Office
            SetControlValueEnable<Listing, int?>("ddlListingOffice", l, "ListingOfficeId", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlLockbox", l, "ShowingAccessLockbox", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlExclusions", l, "Exclusions", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtItemsExcludedInSale", l, "Excluded", ControlsEnabled);
            
            // These checkboxes must be filled before the block below, which reads the price-range
            // and call-for-price values back out of the form.
            SetControlValueEnable<Listing, bool?>("chkPriceRangeListing", l, "ListingPriceHasPriceRange", ControlsEnabled);
            SetControlValueEnable<Listing, bool?>("chkCallForPrice", l, "CallForPrice", ControlsEnabled);
            SetControlValueEnable<Listing, bool?>("chkIsForeclose", l, "IsForeclose", ControlsEnabled);
            SetControlValueEnable<Listing, bool?>("chkIsShortSale", l, "IsShortSale", ControlsEnabled);
            SetControlValueEnable<Listing, string>("chkRentalType", l, "RentalType", ControlsEnabled);
            // Reads the checkbox values just set and passes them on, treating a null (unset) value
            // as false because ListingPriceRange and CallForPrice take a plain bool. Example:
            // ListingPriceHasPriceRange null leads to ListingPriceRange(false). Moving this block
            // above the Set calls would act on whatever the controls held before.
            if (GetControlValue<bool?>("chkPriceRangeListing").HasValue)
                ListingPriceRange(GetControlValue<bool?>("chkPriceRangeListing").Value);
            else ListingPriceRange(false);
            if (GetControlValue<bool?>("chkCallForPrice").HasValue)
                CallForPrice(GetControlValue<bool?>("chkCallForPrice").Value);
            else CallForPrice(false);
            SetControlValueEnable<Listing, bool?>("chkAlsoForRent", l, "AlsoForRent", ControlsEnabled);
            SetControlValueEnable<Listing, bool?>("chkDisplayPriceOnline", l, "ShowPriceOnline", ControlsEnabled);
            SetControlValueEnable<Listing, bool?>("chkSupersedes", l, "Supersedes", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtSupersedesMLnr", l, "SupersedesMLnr", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlForeclosure", l, "Foreclosure", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtCashDown", l, "CashDown", ControlsEnabled);
            SetControlValueEnable<Listing, int?>("txtRentPerSquareFoot", l, "RentPerSqFt", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlSaleOrRent", l, "SaleOrRent", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtRentalPrice", l, "ListingPriceRentalPrice", ControlsEnabled);



            // Expense fields come from the listing's Taxes object via dotted property paths. The
            // generic argument follows each property's type: Management, Insurance, Heating, Sewer
            // and Electric are strings, and the other amounts are decimal?.
            SetControlValueEnable<Listing, decimal?>("txtCommonCharges", l, "Taxes.CommonCharges", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtManagement", l, "Taxes.ManagementTax", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtInsurance", l, "Taxes.Insurance", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtParkingCharges", l, "Taxes.ParkingCharges", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtMaintenance", l, "Taxes.Maintenance", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtHeating", l, "Taxes.Heating", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtSewer", l, "Taxes.Sewer", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtRentExpense", l, "Taxes.Rent", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtFuelExpense", l, "Taxes.Fuel", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtPayrollExpense", l, "Taxes.Payroll", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtMiscellaneousExpense", l, "Taxes.Miscellaneous", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtElectric", l, "Taxes.Electric", ControlsEnabled);
            // The total is loaded as stored; nothing here adds up the individual expense lines.
            SetControlValueEnable<Listing, decimal?>("txtTotalExpenses", l, "Taxes.TotalExpenses", ControlsEnabled);

            //Incomes <-----
            for (int i = 1; i <= 10; i++)
            {
                // Income rows are looked up one order at a time, 1 to 10. Orders 1 to 8 fill
                // numbered description/amount pairs, order 9 fills txtTotalIncome, and order 10
                // fills txtNetIncome, with amount only for the last two. Example: i = 3 writes
                // txtDescription3 and txtIncome3.
                Income income = Income.GetIncomeByIncomeOrder(l, i);
                if (i <= 8)
                {
                    // Control IDs are built by appending the order number to a fixed prefix.
                    SetControlValueEnable<Income, string>("txtDescription" + i, income, "IncomeDescription", ControlsEnabled);
                    SetControlValueEnable<Income, decimal?>("txtIncome" + i, income, "IncomeAmount", ControlsEnabled);
                }
                if (i == 9)
                    SetControlValueEnable<Income, decimal?>("txtTotalIncome", income, "IncomeAmount", ControlsEnabled);

                if (i == 10)
                    SetControlValueEnable<Income, decimal?>("txtNetIncome", income, "IncomeAmount", ControlsEnabled);
            }

            // Approval fields are read from l.Approval. Most are drop-downs holding string values,
            // and other approvals and special conditions use free-text boxes.
            SetControlValueEnable<Listing, string>("ddlBoardHealthApproved", l, "Approval.BoardHealthApproved", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlPlanningBoardApproved", l, "Approval.PlanningBoardApproved", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlGovernmentApprovalPending", l, "Approval.GovernmentApprovalPending", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtOtherApprovalNecessary", l, "Approval.OtherApprovalNecessary", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlBuildingPermit", l, "Approval.BuildingPermit", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtSpecialConditions", l, "Approval.SpecialConditions", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlVarianceNeeded", l, "Approval.VarianceNeeded", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlSurvey", l, "Approval.Survey", ControlsEnabled);

            // Each participant is fetched once by role and reused below for the agent drop-downs
            // and the required-agent check.
            Participant nAgent = l.GetParticipantByRole(ParticipantRole.Listing);
            Participant nCoAgent = l.GetParticipantByRole(ParticipantRole.CoListing);
            Participant nSelling = l.GetParticipantByRole(ParticipantRole.Selling);
            // A listing with Id 0 has not been saved yet. On its first request the listing-agent
            // drop-down is preselected with the logged-in user's member ID. The IsPostBack guard
            // keeps this default from being written again on later requests, where the posted
            // choice is in play.
            if (l.Id == 0)
            {
                if (!Page.IsPostBack)
                {
                    // The logged user's UserSite for this SiteId is found, and its Id is turned
                    // into a member ID through MemberUser.GetMemberId. The drop-down receives that
                    // number as text, and editing is gated by CanEditField.
                    var us = UserSite.GetUserSiteByUserId(AdministrationModule.LoggedUser.UserId, SiteId);
                    Web.Extensions.SetValue("ddlListingAgent", this, MemberUser.GetMemberId(us.Id).ToString(), CanEditField);
                }
            }

            // The agent drop-downs are bound to each participant's MemberId, after the new-listing
            // default above has been written.
            SetControlValueEnable<Participant, int?>("ddlListingAgent", nAgent, "MemberId", ControlsEnabled);
            SetControlValueEnable<Participant, int?>("ddlSellingAgent", nSelling, "MemberId", ControlsEnabled);

            // Once a listing agent with a nonzero Id exists, the page's required-agent validator
            // is hidden. An Id of 0 leaves it as the page defines it, and a missing validator
            // control is skipped.
            var listingAgentTab = (TabRequiredFieldValidator)FindControl("rqvListingAgent");
            if (listingAgentTab != null && nAgent.Id != 0)
                listingAgentTab.Visible = false;

            SetControlValueEnable<Participant, int?>("ddlCoListingAgent", nCoAgent, "MemberId", ControlsEnabled);
            // ddlListingOffice is written a second time, here from Office.OfficeName, after the
            // earlier call that used ListingOfficeId.
            SetControlValueEnable<Listing, string>("ddlListingOffice", l, "Office.OfficeName", ControlsEnabled);


            // List and close prices use the "{0:#,#}" format: group separators and no decimal
            // digits. Example: in a culture with comma grouping, 1250000 shows as "1,250,000". A
            // price of 0 becomes an empty string because every # digit is optional.
            SetControlValueEnable<Listing, decimal?>("txtListingPrice", l, "ListingPricingListPrice", "{0:#,#}", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtListingPricingClosePrice", l, "ListingPricingClosePrice", "{0:#,#}", ControlsEnabled);
            // The low and high prices and the remaining amounts are passed without a format
            // string.
            SetControlValueEnable<Listing, decimal?>("txtListingLowPrice", l, "ListingPricingListPriceLow", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtListingHighPrice", l, "ListingPricingListPriceHigh", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtAdditionalTaxes", l, "ContractInformationAdditionalTaxes", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtRentIncome", l, "ListRentIncome", ControlsEnabled);
            // Show instructions come from the listing's own Remark property, not from the
            // ListingRemarks collection searched below.
            SetControlValueEnable<Listing, string>("txtShowInstructions", l, "Remark.Value", ControlsEnabled);

            // Each remark type takes the first match, or null when none exists. Title tag,
            // description and property-website remarks are not filtered by site; enhanced
            // description and advertising tag must also match SiteId. The title tag is gated by
            // CanEditField and the description by ControlsEnabled.
            ListingRemark titleTagRemark = l.ListingRemarks.Where(lr => lr.RemarkType == RemarkType.TitleTag)
                .FirstOrDefault();
            SetControlValueEnable<ListingRemark, string>("txtTitleTag", titleTagRemark, "Remark.Value", CanEditField);

            ListingRemark remark = l.ListingRemarks.Where(lr => lr.RemarkType == RemarkType.Description)
                .FirstOrDefault();
            SetControlValueEnable<ListingRemark, string>("txtDescription", remark, "Remark.Value", ControlsEnabled);

            // Because of the SiteId filter, only the enhanced-description remark belonging to this
            // site is shown, even if the listing holds remarks of that type for other sites.
            ListingRemark remark2 = l.ListingRemarks.Where(
                    lr => lr.RemarkType == RemarkType.EnhancedDescription && lr.SiteId == SiteId)
                .FirstOrDefault();
            SetControlValueEnable<ListingRemark, string>("txtEnhancedDescription", remark2, "Remark.Value", CanEditField);

            ListingRemark remark3 = l.ListingRemarks.Where(
                    lr => lr.RemarkType == RemarkType.AdvertisingTag && lr.SiteId == SiteId)
                .FirstOrDefault();
            SetControlValueEnable<ListingRemark, string>("txtAdvertisingTag", remark3, "Remark.Value", CanEditField);

            ListingRemark listingRemarkWeb = l.ListingRemarks.Where(lr => lr.RemarkType == RemarkType.PropertyWebsite)
                .FirstOrDefault();
            // The property-website editor sits inside the container control "lpw" and is searched
            // for there rather than on the page. Its Text is set directly only when the container,
            // the editor, the remark and its Remark all exist; otherwise the editor keeps its
            // current content. No enable flag is applied to it.
            var ctrl = FindControl("lpw");
            if (ctrl != null)
            {
                var lob = (CKEditorControl)ctrl.FindControl("txtPropertyWebsiteDescription");
                if (lob != null && listingRemarkWeb != null && listingRemarkWeb.Remark != null)
                {
                    lob.Text = listingRemarkWeb.Remark.Value;
                }


            }
            // Virtual tour slots 1 to 4 map to ListingMediaOrder 1 to 4 of media type VirtualTourLink, as the save writes them.
            // A media item at an order but of another type leaves that slot empty.
            var virtualTour =
                l.ListingMedias.Where(lm => lm.ListingMediaOrder == 1)
                    .Select(li => li)
                    .Where(m => m.Media.MediaType == MediaType.VirtualTourLink)
                    .Select(mu => new { mu.Media.MediaUrl, mu.ShowOnline }).FirstOrDefault();
            var virtualTour2 =
                l.ListingMedias.Where(lm => lm.ListingMediaOrder == 2)
                    .Select(li => li)
                    .Where(m => m.Media.MediaType == MediaType.VirtualTourLink)
                    .Select(mu => new { mu.Media.MediaUrl, mu.ShowOnline }).FirstOrDefault();
            var virtualTour3 =
                l.ListingMedias.Where(lm => lm.ListingMediaOrder == 3)
                    .Select(li => li)
                    .Where(m => m.Media.MediaType == MediaType.VirtualTourLink)
                    .Select(mu => new { mu.Media.MediaUrl, mu.ShowOnline }).FirstOrDefault();
            var virtualTour4 =
                l.ListingMedias.Where(lm => lm.ListingMediaOrder == 4)
                    .Select(li => li)
                    .Where(m => m.Media.MediaType == MediaType.VirtualTourLink)
                    .Select(mu => new { mu.Media.MediaUrl, mu.ShowOnline }).FirstOrDefault();
            // The 3D tour and the video each read only order 1 and are matched by media type
            // Experience and Video. They can therefore share order 1 with the first virtual tour
            // without the queries picking each other's item.
            var virtualTour3d =
                l.ListingMedias.Where(lm => lm.ListingMediaOrder == 1)
                    .Select(li => li)
                    .Where(m => m.Media.MediaType == MediaType.Experience)
                    .Select(mu => new { mu.Media.MediaUrl, mu.ShowOnline }).FirstOrDefault();
            var videoTour =
                l.ListingMedias.Where(lm => lm.ListingMediaOrder == 1)
                    .Select(li => li)
                    .Where(m => m.Media.MediaType == MediaType.Video)
                    .Select(mu => new { mu.Media.MediaUrl, mu.ShowOnline }).FirstOrDefault();

            // A missing media item leaves its URL box empty. All six URL boxes follow
            // ControlsEnabled.
            Web.Extensions.SetValue("txtVirtualTourURL1", this, virtualTour != null ? virtualTour.MediaUrl : string.Empty, ControlsEnabled);
            Web.Extensions.SetValue("txtVirtualTourURL2", this, virtualTour2 != null ? virtualTour2.MediaUrl : string.Empty, ControlsEnabled);
            Web.Extensions.SetValue("txtVirtualTourURL3", this, virtualTour3 != null ? virtualTour3.MediaUrl : string.Empty, ControlsEnabled);
            Web.Extensions.SetValue("txtVirtualTourURL4", this, virtualTour4 != null ? virtualTour4.MediaUrl : string.Empty, ControlsEnabled);
            Web.Extensions.SetValue("txt3DVirtualTourURL", this, virtualTour3d != null ? virtualTour3d.MediaUrl : string.Empty, ControlsEnabled);
            Web.Extensions.SetValue("txtListingVideo", this, videoTour != null ? videoTour.MediaUrl : string.Empty, ControlsEnabled);

            // Each numbered tour's show-online checkbox is enabled only when that tour exists, so
            // an empty slot's checkbox stays disabled and unchecked. Example: with no
            // VirtualTourLink at order 2, chkShowVirtualTourOnline2 gets false and is disabled.
            Web.Extensions.SetValue("chkShowVirtualTourOnline1", this, virtualTour != null ? virtualTour.ShowOnline : false, virtualTour != null);
            Web.Extensions.SetValue("chkShowVirtualTourOnline2", this, virtualTour2 != null ? virtualTour2.ShowOnline : false, virtualTour2 != null);
            Web.Extensions.SetValue("chkShowVirtualTourOnline3", this, virtualTour3 != null ? virtualTour3.ShowOnline : false, virtualTour3 != null);
            Web.Extensions.SetValue("chkShowVirtualTourOnline4", this, virtualTour4 != null ? virtualTour4.ShowOnline : false, virtualTour4 != null);


            // The 3D tour and video checkboxes are passed true for enabling even when no media
            // exists, and still show false in that case.
            Web.Extensions.SetValue("chkShow3DVirtualTourOnline", this, virtualTour3d != null ? virtualTour3d.ShowOnline : false, true);
            Web.Extensions.SetValue("chkListingVideoShowOnline", this, videoTour != null ? videoTour.ShowOnline : false, true);

            // Only the first broker open house (type OpenHouseBroker) is loaded. Its dates, time
            // and notes fill the broker fields, and txtDirections takes its Location. With no such
            // event, null is passed to the helper. All open-house fields use CanEditField.
            Event brokerOpenHouse =
                l.ListingEvents.Where(e => e.Event.Type == EventType.OpenHouseBroker).Select(le => le.Event)
                    .FirstOrDefault();
            SetControlValueEnable<Event, DateTime?>("txtBrokerOpenHouseStartDate", brokerOpenHouse, "StartDate", CanEditField);
            SetControlValueEnable<Event, DateTime?>("txtBrokerOpenHouseEndDate", brokerOpenHouse, "EndDate", CanEditField);
            SetControlValueEnable<Event, string>("txtBrokerOpenHouseTime", brokerOpenHouse, "Time", CanEditField);
            SetControlValueEnable<Event, string>("txtBrokerOpenHouseNotes", brokerOpenHouse, "Description", CanEditField);
            SetControlValueEnable<Event, string>("txtDirections", brokerOpenHouse, "Location", CanEditField);

            // Consumer open houses use EventType.OpenHouse. Again only the first is shown, and no
            // directions field is filled from it.
            Event consumerOpenHouse =
                l.ListingEvents.Where(e => e.Event.Type == EventType.OpenHouse).Select(le => le.Event).FirstOrDefault();
            SetControlValueEnable<Event, DateTime?>("txtConsumerOpenHouseStartDate", consumerOpenHouse, "StartDate",
                CanEditField);
            SetControlValueEnable<Event, DateTime?>("txtConsumerOpenHouseEndDate", consumerOpenHouse, "EndDate", CanEditField);
            SetControlValueEnable<Event, string>("txtConsumerOpenHouseTime", consumerOpenHouse, "Time", CanEditField);
            SetControlValueEnable<Event, string>("txtConsumerOpenHouseNotes", consumerOpenHouse, "Description", CanEditField);

            // Compensation figures and contract terms are read from l.ContractInformation and
            // follow ControlsEnabled.
            SetControlValueEnable<Listing, decimal?>("txtSellerAgencyCompensation", l, "ContractInformation.SellerAgencyCompensation",
                ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtBuyerAgencyCompensation", l, "ContractInformation.BuyerAgencyCompensation",
                ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtBrokerAgencyCompensation", l, "ContractInformation.BrokerAgencyCompensation",
                ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtRentingBrokerCompensation", l,
                "ContractInformation.RentingBrokerCompensation", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtAgency", l, "ContractInformation.Agency", ControlsEnabled);
            SetControlValueEnable<Listing, bool?>("chkNegotiateDirect", l, "ContractInformation.NegotiateDirect", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlOwnerFinancing", l, "ContractInformation.OwnerFinancing", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlOpenPrivateOrCMA", l, "ContractInformation.OpenPrivateOrCMA", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtFinanceRestrictions", l, "ContractInformation.FinanceRestrictions",
                ControlsEnabled);
            // txtReserve is read from Taxes, not ContractInformation, although it sits among the
            // contract fields.
            SetControlValueEnable<Listing, string>("txtReserve", l, "Taxes.Reserve", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtFees", l, "ContractInformation.Fees", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtOtherFees", l, "ContractInformation.OtherFees", ControlsEnabled);
            // The deductible percentage is the only double? in this method; the other numeric
            // amounts use decimal? or int?.
            SetControlValueEnable<Listing, double?>("txtDeductiblePrc", l, "ContractInformation.DeductiblePercent", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtPresBoardMgeAgent", l, "ContractInformation.PresBoardMgeAgent", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtMgePhone", l, "ContractInformation.MgePhone", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlBylawsAttached", l, "ContractInformation.BylawsAttached", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlAgencyOffered", l, "ContractInformation.AgencyOffered", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtCompensationPaidBy", l, "ContractInformation.CompensationPaidBy",
                ControlsEnabled);
            // This is the one contract field gated by CanEditField rather than ControlsEnabled.
            SetControlValueEnable<Listing, string>("ddlOwnerWillSubordinate", l, "ContractInformation.OwnerWillSubordinate",
                CanEditField);
            SetControlValueEnable<Listing, string>("txtTerms", l, "ContractInformation.Terms", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlLease", l, "ContractInformation.Lease", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlOptionToBuy", l, "ContractInformation.OptionToBuy", ControlsEnabled);

            // The permit number is an int?, so it is bound as a whole number, while the security
            // deposit is kept as free text.
            SetControlValueEnable<Listing, int?>("txtPermitNumber", l, "ContractInformation.PermitNumber", ControlsEnabled);
            SetControlValueEnable<Listing, DateTime?>("txtPermitExpDate", l, "ContractInformation.PermitExpireDate", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtSecurityDeposit", l, "ContractInformation.SecurityDeposit", ControlsEnabled);

            // Seasonal rental terms: the seasonal or year-round choice, then an off-season
            // description and its amount.
            SetControlValueEnable<Listing, string>("ddlSeasonalOrYearRoundRental", l, "ContractInformation.SeasonalOrYearRoundRental", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtOffSeasonRentDescription", l, "ContractInformation.OffSeasonRentDescription", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtOffSeasonRentAmount", l, "ContractInformation.OffSeasonRentAmount", ControlsEnabled);

            // Six rent-type boxes map one to one, by numeric suffix, onto RentType1 through
            // RentType6.
            SetControlValueEnable<Listing, string>("txtRentType1", l, "ContractInformation.RentType1", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtRentType2", l, "ContractInformation.RentType2", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtRentType3", l, "ContractInformation.RentType3", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtRentType4", l, "ContractInformation.RentType4", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtRentType5", l, "ContractInformation.RentType5", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtRentType6", l, "ContractInformation.RentType6", ControlsEnabled);

            // Rent amounts for the year, the week and specific summer periods, each read as a
            // separate decimal? property.
            SetControlValueEnable<Listing, decimal?>("txtYearRentAmount", l, "ContractInformation.YearRentAmount", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtWeeklyRentAmount", l, "ContractInformation.WeeklyRentAmount", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtMemorialLabourRentAmount", l, "ContractInformation.MemorialLabourRentAmount",
                ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtJuneRentAmount", l, "ContractInformation.JuneRentAmount", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtJulyRentAmount", l, "ContractInformation.JulyRentAmount", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtJulyAugustRentAmount", l, "ContractInformation.JulyAugustRentAmount",
                ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtAugLabourDayRentAmount", l, "ContractInformation.AugLabourDayRentAmount",
                ControlsEnabled);

            // Mortgage data comes from l.MortgageInformation: two assumable mortgage amounts plus
            // a proposed mortgage.
            SetControlValueEnable<Listing, decimal?>("txtAssumableMtg1", l, "MortgageInformation.AssumableMtg1", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtAssumableMtg2", l, "MortgageInformation.AssumableMtg2", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtProposedMortgage", l, "MortgageInformation.ProposedMortgage", ControlsEnabled);

            // The control IDs here start in lower case (txtfirstAssumPrc) while the property names
            // are capitalised; each pair must be typed as shown.
            SetControlValueEnable<Listing, decimal?>("txtfirstAssumPrc", l, "MortgageInformation.FirstAssumPrc", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtsecondAssumPrc", l, "MortgageInformation.SecondAssumPrc", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtthirdAssumPrc", l, "MortgageInformation.ThirdAssumPrc", ControlsEnabled);

            // Monthly payment, bank-or-private and maturity fields come in groups of three, paired
            // by suffix 1 to 3.
            SetControlValueEnable<Listing, decimal?>("txtMonthlyPayment1", l, "MortgageInformation.MonthlyPayment1", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtMonthlyPayment2", l, "MortgageInformation.MonthlyPayment2", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtMonthlyPayment3", l, "MortgageInformation.MonthlyPayment3", ControlsEnabled);

            SetControlValueEnable<Listing, string>("ddlBankPrivate1", l, "MortgageInformation.BankPrivate1", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlBankPrivate2", l, "MortgageInformation.BankPrivate2", ControlsEnabled);
            SetControlValueEnable<Listing, string>("ddlBankPrivate3", l, "MortgageInformation.BankPrivate3", ControlsEnabled);

            // Maturity dates are strings, not DateTime?, so they are bound as plain text.
            SetControlValueEnable<Listing, string>("txtMaturityDate1", l, "MortgageInformation.MaturityDate1", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtMaturityDate2", l, "MortgageInformation.MaturityDate2", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtMaturityDate3", l, "MortgageInformation.MaturityDate3", ControlsEnabled);

            // Business-sale details come from l.Business. Age, lease years and parking spaces are
            // int?, gross profit is decimal?, and seats and inventory are text.
            SetControlValueEnable<Listing, int?>("txtBusinessAge", l, "Business.BusinessAge", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtDBA", l, "Business.DBA", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtFixturesEquipment", l, "Business.FixturesEquipment", ControlsEnabled);
            SetControlValueEnable<Listing, decimal?>("txtGrossProfit", l, "Business.GrossProfit", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtInventory", l, "Business.Inventory", ControlsEnabled);

            SetControlValueEnable<Listing, string>("ddlInventoryIncluded", l, "Business.InventoryIncluded", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtLeaseholdImprovements", l, "Business.LeaseholdImprovements", ControlsEnabled);
            SetControlValueEnable<Listing, int?>("txtLeaseYears", l, "Business.LeaseYears", ControlsEnabled);
            SetControlValueEnable<Listing, int?>("txtParkingSpacesAtBuilding", l, "Business.ParkingSpacesAtBuilding", ControlsEnabled);
            SetControlValueEnable<Listing, string>("txtSeats", l, "Business.Seats", ControlsEnabled);
            // The private address box is always enabled, independent of both ControlsEnabled and
            // CanEditField.
            SetControlValueEnable<Listing, string>("txtPrivateAddress", l, "PrivateAddress", true);

        }
    }
}
