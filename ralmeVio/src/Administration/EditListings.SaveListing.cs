/*
 * Copies the listing edit form's control values onto CurrentListing and adds, updates or removes
 * its remark records to match. SaveListing first fills defaults for a listing whose Id is 0. Next
 * it stamps the status and foreclosure change times, comparing old values with the form before
 * overwriting them. Then it copies the plain fields, picks an MLS id, and syncs each remark type
 * with its text box: text present means create or update, empty means remove. Page values read
 * throughout are SiteId, RewriteUrlHelper.SiteID and the settings OverrideOfficeMLSId and
 * DefaultMLSId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Components;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.Web;
using Newtonsoft.Json;
using System.Linq;

using ralmeVio.DataCore;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {
        /// <summary>
        /// Reads each control through GetControlValue with the target type. Some controls, such as
        /// ddlListingOffice and txtWebID, are read more than once in the same pass.
        /// </summary>
        private void SaveListing()
        {
            // An Id of 0 marks a listing that has not been stored yet. Only such listings get a
            // site, a source and a sub-status here, so an existing listing keeps its original
            // source.
            if (CurrentListing.Id == 0)
            {
                CurrentListing.SiteId = SiteId;
                CurrentListing.ListingSource = ListingSource.CsvUpload;
                // The sub-type only matters for the source. A sub-type whose name equals
                // "Building" in any letter case turns CsvUpload into Building_CsvUpload.
                string subTypeId = GetControlValue<string>("ddlPropertySubTypes");

                if (!string.IsNullOrEmpty(subTypeId))
                {
                    // int.Parse throws on any non-numeric dropdown value. An empty value skips the
                    // lookup and leaves CsvUpload.
                    if (PropertySubType.GetBySubTypeID(int.Parse(subTypeId)).Name.Equals("Building", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CurrentListing.ListingSource = ListingSource.Building_CsvUpload;
                    }
                }

                CurrentListing.SubStatus = ListingStatus.All;
            }

            // This must run before the status is overwritten on the next statement, since it
            // compares the stored status with the dropdown. New listings (Id 0) never get a change
            // time here.
            if (CurrentListing.Id != 0 && !CurrentListing.Status.Equals(GetControlValue<ListingStatus>("ddlStatus")))
            {
                CurrentListing.ListingDatesStatusChangeDateTime = DateTime.Now;
            }

            CurrentListing.Status = GetControlValue<ListingStatus>("ddlStatus");
            CurrentListing.ListingDatesListDateTime = GetControlValue<DateTime?>("txtListingDate");
            CurrentListing.ListingDatesCloseDateTime = GetControlValue<DateTime?>("txtListingDatesCloseDateTime");
            CurrentListing.ListingDatesExpirationDateTime = GetControlValue<DateTime?>("txtExpDate");
            CurrentListing.DaysOnMarket = GetControlValue<decimal?>("txtDaysOnMarket");
            CurrentListing.Exclusions = GetControlValue<string>("ddlExclusions");
            CurrentListing.Excluded = GetControlValue<string>("txtItemsExcludedInSale");

            // The office is only replaced when the dropdown yields a value. An empty selection
            // keeps the current ListingOfficeId.
            if (GetControlValue<int?>("ddlListingOffice").HasValue)
                CurrentListing.ListingOfficeId = GetControlValue<int?>("ddlListingOffice");
            // An MLS id that is already set is never changed. When missing, OverrideOfficeMLSId
            // forces DefaultMLSId. Otherwise the office's NRDSMLSId is used, falling back to
            // DefaultMLSId when there is no office or it has no such id.
            if (!CurrentListing.MlsId.HasValue)
            {
                if (OverrideOfficeMLSId)
                {
                    CurrentListing.MlsId = DefaultMLSId;
                }
                else
                {
                    if (CurrentListing.Office != null && CurrentListing.Office.NRDSMLSId.HasValue)
                    {
                        CurrentListing.MlsId = CurrentListing.Office.NRDSMLSId.Value;
                    }
                    else
                    {
                        CurrentListing.MlsId = DefaultMLSId;  
                    }
                }
            }
            CurrentListing.HideFromZillow = GetControlValue<bool?>("chkHideFromZillow");
            // A null or false checkbox leaves the feed alone. When true, the Zillow feed for
            // RewriteUrlHelper.SiteID, not SiteId, gets its LastUpdatedOn moved 65 days before
            // now.
            if (CurrentListing.HideFromZillow.HasValue && CurrentListing.HideFromZillow.Value)
            {
                Feed feed = Feed.GetFeedBySiteIdFeedType(RewriteUrlHelper.SiteID, FeedType.Zillow);

                if (feed != null)
                    feed.LastUpdatedOn = DateTime.Now.AddDays(-65);
            }
            CurrentListing.ShowOnline = GetControlValue<bool?>("chkShowListingOnline");
            CurrentListing.ShowPriceOnline = GetControlValue<bool?>("chkDisplayPriceOnline");
            CurrentListing.AlsoForRent = GetControlValue<bool?>("chkAlsoForRent");
            CurrentListing.ListingPriceHasPriceRange = GetControlValue<bool?>("chkPriceRangeListing");
            CurrentListing.CallForPrice = GetControlValue<bool>("chkCallForPrice");
            CurrentListing.IsForeclose = GetControlValue<bool>("chkIsForeclose");
            CurrentListing.IsShortsale = GetControlValue<bool>("chkIsShortSale");
            CurrentListing.Supersedes = GetControlValue<bool?>("chkSupersedes");
            CurrentListing.SupersedesMLnr = GetControlValue<string>("txtSupersedesMLnr");
            // As with status, the foreclosure value is compared before it is overwritten, and only
            // for listings that already have an Id.
            if (CurrentListing.Id != 0 && CurrentListing.Foreclosure != GetControlValue<string>("ddlForeclosure"))
                CurrentListing.ForeclosureChangedDateTime = DateTime.Now;
            CurrentListing.Foreclosure = GetControlValue<string>("ddlForeclosure");
            CurrentListing.ShowingAccessLockbox = GetControlValue<string>("ddlLockbox");
            CurrentListing.CashDown = GetControlValue<string>("txtCashDown");
            CurrentListing.RentPerSqFt = GetControlValue<int?>("txtRentPerSquareFoot");
            CurrentListing.SaleOrRent = GetControlValue<string>("ddlSaleOrRent");
            CurrentListing.RentalType = GetControlValue<string>("chkRentalType");
            CurrentListing.PrivateAddress = GetControlValue<string>("txtPrivateAddress");

            // The property website controls are searched under the control named lpw. If it is
            // absent, the website save and the PrivateAddress remark are both skipped.
            Control control = FindControl("lpw");
            if (control != null)
            {
                SavePropertyWebsite(control);

                CKEditorControl txtPropertyWebsiteDescription =
                            (CKEditorControl)
                            control.FindControl("txtPropertyWebsiteDescription");

                if (txtPropertyWebsiteDescription != null)
                {
                    if (!string.IsNullOrEmpty(txtPropertyWebsiteDescription.Text))
                    {
                        // The seed is added only when the whole collection is empty. The lookup
                        // below then finds it, so an empty collection yields one PrivateAddress
                        // remark holding the description text.
                        if (CurrentListing.ListingRemarks.Count() == 0)
                        {
                            CurrentListing.ListingRemarks.Add(new ListingRemark
                            {
                                Listing = CurrentListing,
                                Remark = new Remark(),
                                RemarkType = RemarkType.PrivateAddress
                            });
                        }
                        // Takes the first PrivateAddress remark. If the collection held other
                        // types but none of this one, the result is null and the fallback below
                        // builds one.
                        ListingRemark lrRemark =
                            CurrentListing.ListingRemarks.Select(lrs => lrs)
                                .Where(lrs => lrs.RemarkType == RemarkType.PrivateAddress)
                                .FirstOrDefault();
                        // This ListingRemark carries CurrentListing, SiteId, and a visible en-US
                        // Remark. It is not added to ListingRemarks in this method.
                        if (lrRemark == null)
                            lrRemark = new ListingRemark
                            {
                                Listing = CurrentListing,
                                RemarkType = RemarkType.PrivateAddress,
                                SiteId = SiteId,
                                Remark = new Remark { IsVisible = true, Language = "en-US" }
                            };

                        lrRemark.Remark.Value = txtPropertyWebsiteDescription.Text;
                    }
                    else
                    {
                        // Empty description text removes the PrivateAddress link record and its
                        // Remark, when one exists.
                        if (CurrentListing.ListingRemarks.Count() > 0)
                        {
                            ListingRemark lrRemark =
                                CurrentListing.ListingRemarks.Select(lrs => lrs)
                                    .Where(lrs => lrs.RemarkType == RemarkType.PrivateAddress)
                                    .FirstOrDefault();

                            if (lrRemark != null)
                            {
                                // The Remark is captured before its link is removed so both can be
                                // passed to Remove.
                                Remark remark = lrRemark.Remark;
                                if (lrRemark != null)
                                    Factory<calviNoDataContext>.Remove(lrRemark);
                                if (remark != null)
                                    Factory<calviNoDataContext>.Remove(remark);
                            }
                        }
                    }
                }
            }

            // ListingDescription follows the same pattern: non-empty text creates or updates the
            // remark, empty text removes it and its Remark.
            if (!string.IsNullOrEmpty(GetControlValue<string>("txtDescription")))
            {
                // As before, a seed is added only when the collection is empty. For example, a
                // listing already holding a PrivateAddress remark skips the seed and reaches the
                // fallback on the next null check.
                if (CurrentListing.ListingRemarks.Count() == 0)
                {
                    CurrentListing.ListingRemarks.Add(new ListingRemark
                    {
                        Listing = CurrentListing,
                        Remark = new Remark(),
                        RemarkType = RemarkType.ListingDescription
                    });
                }
                ListingRemark listingRemark =
                    CurrentListing.ListingRemarks.Select(lrs => lrs)
                        .Where(lrs => lrs.RemarkType == RemarkType.ListingDescription)
                        .FirstOrDefault();
                if (listingRemark == null)
                    listingRemark = new ListingRemark
                    {
                        Listing = CurrentListing,
                        RemarkType = RemarkType.ListingDescription,
                        SiteId = SiteId,
                        Remark = new Remark { IsVisible = true, Language = "en-US" }
                    };
                listingRemark.Remark.Value = GetControlValue<string>("txtDescription");
            }
            else
            {
                if (CurrentListing.ListingRemarks.Count() > 0)
                {
                    ListingRemark listingRemark =
                        CurrentListing.ListingRemarks.Select(lrs => lrs)
                            .Where(lrs => lrs.RemarkType == RemarkType.ListingDescription)
                            .FirstOrDefault();

                    if (listingRemark != null)
                    {
                        Remark remark = listingRemark.Remark;
                        if (listingRemark != null)
                            Factory<calviNoDataContext>.Remove(listingRemark);
                        if (remark != null)
                            Factory<calviNoDataContext>.Remove(remark);
                    }
                }
            }

            if (!string.IsNullOrEmpty(GetControlValue<string>("txtEnhancedDescription")))
            {
                // The seed takes CurrentListing.SiteId, while the lookup below filters on SiteId.
                // For a new listing they match because SiteId was copied earlier. For an existing
                // listing from another site, the seed is not found and the fallback builds one.
                if (CurrentListing.ListingRemarks.Count == 0)
                {
                    CurrentListing.ListingRemarks.Add(new ListingRemark
                    {
                        Listing = CurrentListing,
                        Remark = new Remark(),
                        RemarkType = RemarkType.EnhancedDescription,
                        SiteId = CurrentListing.SiteId
                    });
                }
                // Unlike the other types, this lookup also matches SiteId. The delete branch below
                // likewise takes only the EnhancedDescription of this site.
                ListingRemark lrRemark = CurrentListing.ListingRemarks.Select(lrs => lrs).Where(lrs => lrs.RemarkType == RemarkType.EnhancedDescription && lrs.SiteId == SiteId).FirstOrDefault();
                if (lrRemark == null)
                    lrRemark = new ListingRemark { Listing = CurrentListing, Remark = new Remark(), RemarkType = RemarkType.EnhancedDescription, SiteId = SiteId };

                lrRemark.Remark.Value = GetControlValue<string>("txtEnhancedDescription");
                // SiteId is reassigned so the updated remark stays tied to the current site.
                lrRemark.SiteId = SiteId;
            }
            else
            {
                if (CurrentListing.ListingRemarks.Count != 0)
                {
                    ListingRemark lrRemark =
                        CurrentListing.ListingRemarks.Select(lrs => lrs)
                            .Where(lrs => lrs.RemarkType == RemarkType.EnhancedDescription && lrs.SiteId == SiteId).FirstOrDefault();

                    if (lrRemark != null)
                    {
                        Remark rRemark = lrRemark.Remark;
                        if (lrRemark != null)
                            Factory<calviNoDataContext>.Remove(lrRemark);
                        if (rRemark != null)
                            Factory<calviNoDataContext>.Remove(rRemark);
                    }
                }
            }

            // TitleTag lookups are not filtered by site, so the first TitleTag remark of any site
            // is updated or removed.
            if (!string.IsNullOrEmpty(GetControlValue<string>("txtTitleTag")))
            {
                if (CurrentListing.ListingRemarks.Count() == 0)
                {
                    CurrentListing.ListingRemarks.Add(new ListingRemark
                    {
                        Listing = CurrentListing,
                        Remark = new Remark(),
                        RemarkType = RemarkType.TitleTag,
                        SiteId = SiteId
                    });
                }
                ListingRemark lrRemark =
                    CurrentListing.ListingRemarks.Select(lrs => lrs)
                        .Where(lrs => lrs.RemarkType == RemarkType.TitleTag)
                        .FirstOrDefault();
                if (lrRemark == null)
                    lrRemark = new ListingRemark
                    {
                        Listing = CurrentListing,
                        Remark = new Remark(),
                        RemarkType = RemarkType.TitleTag,
                        SiteId = SiteId
                    };

                lrRemark.Remark.Value = GetControlValue<string>("txtTitleTag");
            }
            else
            {
                if (CurrentListing.ListingRemarks.Count() != 0)
                {
                    ListingRemark lrRemark =
                        CurrentListing.ListingRemarks.Select(lrs => lrs)
                            .Where(lrs => lrs.RemarkType == RemarkType.TitleTag)
                            .FirstOrDefault();
                    if (lrRemark != null)
                    {
                        Remark rRemark = lrRemark.Remark;
                        if (lrRemark != null)
                            Factory<calviNoDataContext>.Remove(lrRemark);
                        if (rRemark != null)
                            Factory<calviNoDataContext>.Remove(rRemark);
                    }
                }
            }

            if (!string.IsNullOrEmpty(GetControlValue<string>("txtAdvertisingTag")))
            {
                // The seed uses CurrentListing.SiteId, with the same site mismatch case as
                // EnhancedDescription.
                if (CurrentListing.ListingRemarks.Count == 0)
                {
                    CurrentListing.ListingRemarks.Add(new ListingRemark()
                    {
                        Listing = CurrentListing,
                        Remark = new Remark(),
                        RemarkType = RemarkType.AdvertisingData,
                        SiteId = CurrentListing.SiteId
                    });
                }

                // Site-scoped lookup, as for EnhancedDescription. Removal below is also
                // filtered by site.
                ListingRemark lrRemark = CurrentListing.ListingRemarks.Select(lrs => lrs).Where(lrs => lrs.RemarkType == RemarkType.AdvertisingData && lrs.SiteId == SiteId).FirstOrDefault();

                if (lrRemark == null)
                    lrRemark = new ListingRemark()
                    {
                        Listing = CurrentListing,
                        Remark = new Remark(),
                        RemarkType = RemarkType.AdvertisingData,
                        SiteId = SiteId
                    };

                lrRemark.Remark.Value = GetControlValue<string>("txtAdvertisingTag");
                // As with EnhancedDescription, the site is reassigned after the value is set.
                lrRemark.SiteId = SiteId;
            }
            else
            {
                if (CurrentListing.ListingRemarks.Count != 0)
                {
                    ListingRemark lrRemark = CurrentListing.ListingRemarks.Select(lrs => lrs).Where(lrs => lrs.RemarkType == RemarkType.AdvertisingData && lrs.SiteId == SiteId).FirstOrDefault();

                    if (lrRemark != null)
                    {
                        Remark rRemark = lrRemark.Remark;
                        if (lrRemark != null)
                            Factory<calviNoDataContext>.Remove(lrRemark);
                        if (rRemark != null)
                            Factory<calviNoDataContext>.Remove(rRemark);
                    }
                }
            }

            // Showing instructions live on the listing's own Remark, not in ListingRemarks, so
            // there is no type lookup.
            if (!string.IsNullOrEmpty(GetControlValue<string>("txtShowInstructions")))
            {
                if (CurrentListing.Remark == null || CurrentListing.Remark == null)
                    CurrentListing.Remark = new Remark();

                CurrentListing.Remark.Value = GetControlValue<string>("txtShowInstructions");

            }
            else
            {
                // The link is cleared on the listing before the old Remark is removed, and the
                // Remark is kept in a local so it can still be passed to Remove.
                Remark currentRemark = CurrentListing.Remark;
                CurrentListing.Remark = null;
                if (currentRemark != null)
                    Factory<calviNoDataContext>.Remove(currentRemark);
            }
            
            // The enhanced listing is fetched by RewriteUrlHelper.SiteID and is only used when a
            // Web ID was entered.
            EnhancedListing enancedListing = CurrentListing.GetEnhancedListing(RewriteUrlHelper.SiteID);

            if (!string.IsNullOrEmpty(GetControlValue<string>("txtWebID")))
            {
                enancedListing.WebId = GetControlValue<string>("txtWebID");

                // Only a plain CsvUpload source copies the Web ID into ListingName. A
                // Building_CsvUpload listing keeps its name.
                if (CurrentListing.ListingSource.Equals(ListingSource.CsvUpload))
                {
                    CurrentListing.ListingName = GetControlValue<string>("txtWebID");
                }
            }
        }
    }
}
