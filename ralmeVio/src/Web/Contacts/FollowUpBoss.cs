/*
 * Builds the JSON payload for one contact activity: the contact's person data, an optional listing
 * and an optional property search. CreateEvent is the only way in, since the constructor is
 * private; the constructor fills each part from the contact, the activity and the activity's
 * OtherDetails dictionary. Failures while building a part are caught and logged, so that part
 * stays null. Because the inherited ToString ignores default values, a null part is left out of
 * the JSON and the rest of the event is still sent.
 */
namespace ralmeVio.Web.Contacts
{
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.Data;
    using ralmeVio.Data.Entities;
    using ralmeVio.DataCore;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    public class FollowUpBoss : FollowUpBossEntity
    {
        /// <summary>
        /// Every instance comes through this factory, and all properties are set once, during
        /// construction.
        /// </summary>
        public static FollowUpBoss CreateEvent(Contact contact, ContactActivity activity, string baseUrl, string detailsPageUrl)
        {
            var followUpBoss = new FollowUpBoss(contact, activity, baseUrl, detailsPageUrl);
            return followUpBoss;
        }

        [JsonProperty(PropertyName = "source")]
        public string Source { get; private set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; private set; }
        /// <summary>
        /// Maps activity types onto the event type label, with several types sharing one label; for
        /// example, ConciergeBuyer and SavedPropertyEmail both become "Property Inquiry", and any
        /// type not listed falls to "Inquiry".
        /// </summary>
        private string TransformActivityType(ContactActivityType contactActivityType)
        {
            switch (contactActivityType)
            {
                case ContactActivityType.Register:
                    return "Registration";
                case ContactActivityType.SellerInquiry:
                case ContactActivityType.ConciergeSeller:
                    return "Seller Inquiry";
                case ContactActivityType.ConciergeBuyer:
                case ContactActivityType.PropertyInquiry:
                case ContactActivityType.SavedPropertyEmail:
                    return "Property Inquiry";
                case ContactActivityType.GeneralInquiry:
                case ContactActivityType.ConciergeGeneralInquiry:
                case ContactActivityType.FlyerRequest:
                case ContactActivityType.BookedAppointment:
                    return "General Inquiry";
                case ContactActivityType.SavedProperty:
                    return "Saved Property";
                case ContactActivityType.SavedPropertySearch:
                    return "Saved Property Search";
                default:
                    return "Inquiry";
            }
        }

        [JsonProperty(PropertyName = "system")]
        public string SourceSystem { get; private set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; private set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; private set; }

        [JsonProperty(PropertyName = "person")]
        public FollowUpBossPerson Person { get; private set; }

        [JsonProperty(PropertyName = "property")]
        public FollowUpBossProperty Property { get; private set; }

        [JsonProperty(PropertyName = "propertySearch")]
        public FollowUpBossPropertySearch PropertySearch { get; private set; }

        private FollowUpBoss(Contact contact, ContactActivity activity, string baseUrl, string detailsPageUrl)
        {
            // SiteId.Value throws if the contact has no site id, and nothing here catches that, so
            // a contact without a site cannot produce an event.
            this.Source = CMS.Data.Entities.Site.GetSiteById(contact.SiteId.Value).Name;
            this.SourceSystem = "syriVo Media";
            this.Message = activity.ActivityDescription;
            // Email, phone and member name are each read in their own try with an empty catch, so
            // a break anywhere in the property chain leaves that value as an empty string instead
            // of failing the event.
            var contactEmail = String.Empty;
            try
            {
                contactEmail = contact.ContactEmail.Email.EmailAddres;
            }
            catch { }
            this.Type = TransformActivityType(activity.ActivityType);
            var contactPhone = String.Empty;
            try
            {
                contactPhone = contact.ContactPhoneNumber.Phone.FullPhoneNumber;
            }
            catch { }
            var memberName = String.Empty;
            try
            {
                memberName = contact.MemberSite.Member.Person.FullName;
            }
            catch { }
            try
            {
                // SourceUrl reads HttpContext.Current, so this part needs a live web request; if
                // anything here throws, the error is logged and Person stays null.
                this.Person = new FollowUpBossPerson
                {
                    FirstName = contact.Person.FirstName,
                    LastName = contact.Person.LastName,
                    Emails = new List<FollowUpBossPair>() { new FollowUpBossPair() { Value = contactEmail } },
                    Phones = new List<FollowUpBossPair>() { new FollowUpBossPair() { Value = contactPhone } },
                    SourceUrl = String.Format("{0}/{1}", baseUrl, HttpContext.Current.Request.Url.ToString().ToSeoUrl()),
                    Tags = contact.GroupsList
                };
            }
            catch (Exception ex)
            {
                ObjectDumper.Error("Error creating FollowUpBossPerson", ex);
            }

            // The keys of this dictionary decide whether a listing and search criteria are
            // attached.
            var otherDetails = activity.OtherDetails.DeserializeXml<string, string>();
            if (otherDetails.ContainsKey("ListingName"))
            {
                var listingName = otherDetails["ListingName"].ToString();
                var listing = Listing.GetByListingName(listingName, RewriteUrlHelper.DefaultMLSID);
                var propertyDetailUrl = baseUrl;
                if (!string.IsNullOrEmpty(detailsPageUrl))
                    propertyDetailUrl = String.Format("{0}/{1}", baseUrl, string.Format("{0}/{1}&ListingName={2}", baseUrl, detailsPageUrl, listingName).ToSeoUrl());
                else
                    propertyDetailUrl = String.Format("{0}/property/{1}", baseUrl, listingName);
                try
                {
                    // A null anywhere in the listing's property, address or type chain throws
                    // inside this try, so Property is logged and left null, while the search part
                    // is still attempted.
                    this.Property = new FollowUpBossProperty
                    {
                        City = listing.Property.Address.City,
                        State = listing.Property.Address.StateOrProvince,
                        Zip = listing.Property.Address.Zip,
                        MLSNumber = listingName,
                        Price = listing.ListingPricingListPrice,
                        ForRent = ("ForRent".Equals(listing.Property.PropertyType.Name)),
                        Street = listing.Property.Address.StreetName,
                        Type = listing.Property.PropertySubType.Name,
                        URL = propertyDetailUrl
                    };
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error("Error creating FollowUpBossProperty", ex);
                }
            }
            try
            {
                // Each search field falls back to an empty string when its key is absent.
                var listingPrice = otherDetails.Any(od => od.Key == "Search ListingPricingListPrice") ? otherDetails["Search ListingPricingListPrice"] : "";
                var min = string.Empty;
                var max = string.Empty;
                // The price range is stored as "min-max", so "100000-250000" gives min "100000"
                // and max "250000". A value with no '-' makes the [1] index throw; the catch below
                // logs that and leaves PropertySearch null.
                if (!string.IsNullOrEmpty(listingPrice))
                {
                    min = listingPrice.Split('-')[0];
                    max = listingPrice.Split('-')[1];
                }
                this.PropertySearch = new FollowUpBossPropertySearch
                {
                    Type = otherDetails.Any(od => od.Key == "Search PropertySubTypeName") ? otherDetails["Search PropertySubTypeName"] : "",
                    City = otherDetails.Any(od => od.Key == "Search AuxCity") ? otherDetails["Search AuxCity"] : "",
                    MaxPrice = max,
                    MinPrice = min,
                    Zip = otherDetails.Any(od => od.Key == "Search AuxZip") ? otherDetails["Search AuxZip"] : ""
                };
            }
            catch (Exception ex)
            {
                ObjectDumper.Error("Error creating FollowUpBossPropertySearch", ex);
            }
        }
    }
}
