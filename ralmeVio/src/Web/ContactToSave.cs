/*
 * Saves a contact form submission. It finds the site's contact by email, can assign it to a member
 * through round-robin lead rotation, and records a contact activity. It then sends notifications.
 * Callers set the public properties before calling SaveContact, and OtherDetails must be non-null
 * because it is read unconditionally. The contact is saved before the activity so the activity can
 * attach to it, and it is saved again with LastActivity once the activity has an Id. Notifications
 * go out in full only for a launched and enabled site; otherwise one email goes to the
 * GlobalEmailBcc address.
 */
namespace ralmeVio.Web
{
    using System.Collections.Generic;
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Linq.Expressions;

    using Google;
    using Google.Apis.Services;
    using Google.Apis.Urlshortener.v1;
    using Google.Apis.Urlshortener.v1.Data;

    using ralmeVio.CMS;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.Data;
    using ralmeVio.Data.DataContext;
    using ralmeVio.Data.Entities;
    using ralmeVio.DataCore;
    using ralmeVio.Web.Contacts;
    using ralmeVio.Web.Contacts.elreRelServices;

    using Newtonsoft.Json;    

    public class ContactToSave
    {
        /// <summary>
        /// Cached site, filled on first use by CurrentSite.
        /// </summary>
        private Site currentSite;

        public ContactToSave()
        {
        }


        /// <summary>
        /// Loads the site from SiteId once and caches it; if SiteId changes after the first read,
        /// the earlier site is still returned.
        /// </summary>
        private Site CurrentSite
        {
            get
            {
                if (this.currentSite == null)
                {
                    this.currentSite = Site.GetSiteById(this.SiteId);
                }
                return this.currentSite;
            }
        }

        public bool OverrideManagingAgent { get; set; }
        public bool SiteLaunched { get; set; }
        public int SiteId { get; set; }
        public ContactActivityType ActivityType { get; set; }
        public ContactType ContactType { get; set; }
        public string AdditionalSubject { get; set; }
        public string ActivityDescription { get; set; }
        public DateTime ContactActivityDate { get; set; }
        public string ActivityShortName { get; set; }
        public string Message { get; set; }
        public string Email { get; set; }
        public string EmailTo { get; set; }
        public string SendTextTo { get; set; }
        public string ListingContactFormsSendEmailTo { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string ContactPhone { get; set; }
        public string MemberId { get; set; }
        public bool UseForLeadRotation { get; set; }
        public string IP { get; set; }
        public Contact ThisContact { get; set; }
        public SerializableDictionary<string, string> OtherDetails { get; set; }
        public string GlobalEmailCc { get; set; }
        public string DetailsPageUrl { get; set; }
        public bool SendMessageInText { get; set; }
        public string BaseUrl { get; set; }

        /// <summary>
        /// Prefix placed before the notification subject, read from the site setting
        /// MailSubjectPre.
        /// </summary>
        private string MailSubjectPre
        {
            get { return this.SiteId.Settings().Key("MailSubjectPre"); }
        }        

        /// <summary>
        /// Produces compact JSON and leaves out properties that hold their default values, so a
        /// ContactId of 0 would be dropped from the object.
        /// </summary>
        protected string Serialize(object currentObject)
        {
            string json = JsonConvert.SerializeObject(
                currentObject,
                Newtonsoft.Json.Formatting.None,
                new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore
                });

            return json;
        }

        /// <summary>
        /// Posts to the remote round-robin service. The id is appended straight onto requestUrl, so
        /// a setting ending in "/" with id 42 gives ".../42". The id is also sent as the JSON body
        /// {"ContactId":42}.
        /// </summary>
        private void ProcessRoundRobinContactAssignment(string requestUrl, int contactId)
        {
            var webRequest =
                (System.Net.HttpWebRequest)System.Net.WebRequest.Create(string.Format("{0}{1}", requestUrl, contactId));

            webRequest.ContentType = "application/json";
            webRequest.Method = "POST";
            string json = Serialize(new { ContactId = contactId });

            System.Net.HttpWebResponse response;
            using (var streamWriter = new System.IO.StreamWriter(webRequest.GetRequestStream()))
            {
                streamWriter.Write(json);
            }

            // GetResponse throws WebException on a failed or non-success response. The body below
            // is read and then dropped.
            response = (System.Net.HttpWebResponse)webRequest.GetResponse();

            using (System.IO.StreamReader responseReader = new System.IO.StreamReader(response.GetResponseStream()))
            {
                string responseData = responseReader.ReadToEnd();
            }
            
        }

        /// <summary>
        /// providedFullUrl is used only when building the email body through
        /// EmailUtilities.EmailMainHtml.
        /// </summary>
        public void SaveContact(bool providedFullUrl = false)
        {
            // The lookup is by site and email. An Id of 0 is treated as a new, unsaved contact in
            // the round-robin and source checks below.
            Contact contact = Contact.GetContactByEmail(this.SiteId, Email);

            // check for round robin assignment of a new lead
            MemberAssignedContact roundRobinMember = null;
            string useAutoAssignList = this.SiteId.Settings().Key("UseAutoAssignList");
            string requestUrl = null;
            bool useRemoteProcess = false;


            // Rotation runs only when no MemberId was given, the UseAutoAssignList setting equals
            // exactly "On" (case-sensitive), UseForLeadRotation is set, and the contact is new or
            // has no member.
            if (string.IsNullOrEmpty(MemberId) && !string.IsNullOrEmpty(useAutoAssignList) && useAutoAssignList.Equals("On"))
            {
                if (UseForLeadRotation)
                {
                    if (contact.Id == 0 || !contact.MemberSiteId.HasValue)
                    {
                        requestUrl = this.SiteId.Settings().Key("RoundRobinProcessContactAssignmentURL");

                        // With a URL configured, assignment is left to the remote service, which
                        // is called after the save because it needs the contact's Id. Otherwise
                        // the next member is picked locally now.
                        if (!string.IsNullOrEmpty(requestUrl))
                        {
                            useRemoteProcess = true;
                        }
                        else
                        {
                            int? nextMemberSiteId = MemberAssignedContact.GetNextMemberSiteId(this.SiteId);

                            if (nextMemberSiteId.HasValue)
                            {
                                // VisitDate is cleared whenever a contact is newly tied to a
                                // member, here and in the MemberId branch below.
                                contact.MemberSiteId = nextMemberSiteId;
                                contact.VisitDate = null;

                                MemberSite nextMemberSite = MemberSite.GetById(nextMemberSiteId.Value);
                                roundRobinMember = MemberAssignedContact.GetByMemberId(nextMemberSite.MemberId, this.SiteId);
                                // The raised count is stored only by SaveOrUpdate after
                                // contact.Save has run.
                                roundRobinMember.NumberContactsAssigned = roundRobinMember.NumberContactsAssigned + 1;
                                MemberAssignedContact.UpdateMacsWeight(roundRobinMember.Id, this.SiteId);
                            }
                        }
                    }
                }
            }

            // Creates the person if it is missing, so the name fields below have a target.
            contact.Person = contact.Person ?? Factory<calviNoDataContext>.GetNewEntity<Person, int>();
            contact.SiteId = this.SiteId;

            this.ThisContact = contact;

            // An explicit MemberId applies only when the contact still has no member, including
            // after local round-robin. It must parse as an int.
            if (!contact.MemberSiteId.HasValue)
            {
                if (!string.IsNullOrEmpty(this.MemberId))
                {
                    MemberSite memberSite = null;
                    try
                    {
                        memberSite = MemberSite.GetByMemberIdSiteId(int.Parse(this.MemberId), this.SiteId);
                        contact.MemberSite = memberSite;

                        //leave this empty on purpose.
                        contact.VisitDate = null;
                        

                    }
                    catch (Exception ex)
                    {
                        // A non-numeric MemberId or a failed lookup is logged and reported by
                        // email to GlobalEmailBcc, and the save continues without a member.
                        ObjectDumper.Error(ex);
                        EmailUtilities.SendEmail(Email, ConfigurationManager.AppSettings["GlobalEmailBcc"], "Error assign contact to agent!", ex.Message);
                    }
                }
            }

            // Stored names are kept; the submitted names only fill blanks.
            if (string.IsNullOrEmpty(contact.Person.FirstName))
                contact.Person.FirstName = this.FirstName;
            if (string.IsNullOrEmpty(contact.Person.LastName))
                contact.Person.LastName = this.LastName;

            PersonEmail personEmail = contact.ContactEmail;
            personEmail.Email = personEmail.Email ?? new Data.Entities.Email { EmailType = EmailType.Personal };
            // The email address is always replaced with the submitted one. A personal Email record
            // is created first if none exists.
            personEmail.Email.EmailAddres = this.Email;
            // A submitted phone overwrites the first stored phone, or is added as a Main phone.
            // With no submitted phone, the first stored number is copied back into ContactPhone so
            // the notifications below still show it.
            if (!string.IsNullOrEmpty(this.ContactPhone))
            {
                if (contact.ContactPhoneNumbers.Count > 0)
                {
                    PersonPhone personPhone = contact.ContactPhoneNumbers.FirstOrDefault();
                    personPhone.Phone = personPhone.Phone ?? new Phone { PhoneType = PhoneType.Main };
                    personPhone.Phone.LocalNumber = this.ContactPhone;
                }
                else
                {
                    contact.Person.ContactablePerson.FirstOrDefault().PersonPhones.Add(new PersonPhone { Phone = new Phone { PhoneType = PhoneType.Main, LocalNumber = this.ContactPhone } });
                }
            }
            else
            {
                // login phone number check , if listing phone number is available pull local number to listing.
                if (contact.ContactPhoneNumbers.Count > 0)
                {
                    this.ContactPhone = contact.ContactPhoneNumbers.FirstOrDefault().Phone.LocalNumber;
                }
            }

            // Agent and member contacts keep their type; any other contact takes the submitted
            // ContactType.
            if (contact.ContactType != ContactType.AgentContact && contact.ContactType != ContactType.MemberContact)
                contact.ContactType = this.ContactType;

            if (contact.RegistrationDate == null)
                contact.RegistrationDate = DateTime.Today;

            bool agentSite = false;

            // Source is set only for new contacts or for ones with a nonzero UploadSource, and
            // UploadSource is then reset to 0.
            if (contact.Id == 0 || (contact.Id != 0 && contact.UploadSource != 0))
            {
                contact.UploadSource = 0;

                if (this.OtherDetails.ContainsKey("ListingName"))
                {
                    Listing listing = Listing.GetByListingName(this.OtherDetails["ListingName"].ToString(), RewriteUrlHelper.DefaultMLSID);
                    // agentSite is true only when the listing exists and EvaluateListing returns
                    // false for the AdminEditListings setting. That gives Source 0; otherwise
                    // Source is 1. Without a ListingName key, Source is left as it was.
                    agentSite = listing != null && !ListingExtenssions.EvaluateListing(this.SiteId.Settings().Key("AdminEditListings"), listing, ((object)listing).GetType(), true, this.SiteId);

                    if (agentSite)
                        contact.Source = 0;
                    else
                        contact.Source = 1;
                }
            }                      

            // This save gives a new contact the Id used by the remote round-robin call and the
            // activity.
            contact.Save();           

            if (roundRobinMember != null)
            {
                MemberAssignedContact.SaveOrUpdate(roundRobinMember);
            }

            // The remote assignment runs only if the contact still has no member after saving. Any
            // exception from it is discarded, so the activity and notifications still go ahead.
            if (useRemoteProcess && object.Equals(contact.MemberSite, null))
            {
                try
                {
                    ProcessRoundRobinContactAssignment(requestUrl, contact.Id);
                }
                catch
                {
                }
            }

            

            // The activity's ActivityDescription takes Message, while the ActivityDescription
            // property goes into the email heading and the subject.
            ContactActivity activity1 = new ContactActivity
            {
                ActivityDate = ContactActivityDate,
                ActivityType = ActivityType,
                ShortName = ActivityShortName,
                ActivityDescription = Message,
                OtherDetails = OtherDetails.XmlToString(),
                EmailSentTo = EmailTo,
                IP = IP
            };

            contact.ContactActivities.Add(activity1);

            // Reuses agentSite from above. For an existing contact with UploadSource 0, agentSite
            // stays false, so with a ListingName the source becomes 1.
            if (this.OtherDetails.ContainsKey("ListingName"))
            {
                if (agentSite)
                    activity1.ActivitySource = 0;
                else
                    activity1.ActivitySource = 1;
            }

            activity1.SaveOrUpdate();

            // A nonzero Id is taken as the sign that the activity was stored before LastActivity
            // is stamped.
            if (activity1.Id != 0)
            {
                contact.LastActivity = DateTime.Now;
                contact.Save();
            }

            // Builds the HTML email body; the submitted name, phone, email and extra details are
            // HTML-encoded.
            string contactDetails = string.Format("<br /><div style='text-align:center; width=100%'>{0}</div><br />", ActivityDescription);
            contactDetails += string.Format("<b>{0}</b>: {1}<br />", syriVoResourceManager.GetString("Listing", "First_name"), System.Net.WebUtility.HtmlEncode(FirstName));
            contactDetails += string.Format("<b>{0}</b>: {1}<br />", syriVoResourceManager.GetString("Listing", "Last_name"), System.Net.WebUtility.HtmlEncode(LastName));
            contactDetails += string.Format("<b>{0}</b>: {1}<br />", syriVoResourceManager.GetString("Listing", "Phone"), System.Net.WebUtility.HtmlEncode(ContactPhone));
            contactDetails += string.Format("<b>{0}</b>: {1}<br />", syriVoResourceManager.GetString("Listing", "Email"), System.Net.WebUtility.HtmlEncode(Email));
            if (!this.ContactType.Equals(ContactType.IAmVisiting))
                contactDetails += string.Format("<b>{0}</b>: {1}<br />", syriVoResourceManager.GetString("Listing", "I_am_a"), syriVoResourceManager.GetContactString(this.ContactType.ToString()));
            contactDetails += string.Format("<br /><br /> <b>{0}</b> <br /><br />", syriVoResourceManager.GetString("Listing", "Other_details"));

            foreach (var key in this.OtherDetails)
            {
                // Literal <string> and </string> tags are stripped from keys and values before
                // encoding, and a null value prints as empty.
                contactDetails += string.Format("<b>{0}</b>: {1}<br />", System.Net.WebUtility.HtmlEncode(key.Key.Replace("<string>", "").Replace("</string>", "")), key.Value != null ? System.Net.WebUtility.HtmlEncode(key.Value.Replace("<string>", "").Replace("</string>", "")) : string.Empty);
            }

            // Builds the plain-text message, e.g. "First Last, 5550100, <email>\r\n" followed by
            // "ML <listing>" and the street address. With no first name the text starts with ", ".
            string messageToText = string.Empty;

            if (!string.IsNullOrEmpty(this.FirstName))
                messageToText += string.Format("{0} {1}", this.FirstName, this.LastName).Trim();

            if (!string.IsNullOrEmpty(this.ContactPhone))
                messageToText += string.Format(", {0}", this.ContactPhone);

            // Only the email part ends the line, so without an email the next part stays on the
            // same line.
            if (!string.IsNullOrEmpty(this.Email))
                messageToText += string.Format(", {0}\r\n", this.Email);

            if (this.OtherDetails.ContainsKey("ListingName"))
            {
                Listing listing = Listing.GetByListingName(this.OtherDetails["ListingName"].ToString(), RewriteUrlHelper.DefaultMLSID);

                messageToText += string.Format("ML {0}\r\n", this.OtherDetails["ListingName"].ToString());
                if (listing != null && listing.Property != null && listing.Property.Address != null)
                    messageToText += string.Format("{0} {1}, {2}\r\n", listing.Property.Address.StreetNumber, listing.Property.Address.StreetName, listing.Property.Address.City);

                string pageUrl = string.Empty;

                // Only active, sold and pre-market listings get a link, and sold and pre-market
                // need their detail page to be configured. Any other status, or no listing, leaves
                // pageUrl empty.
                if (listing != null)
                switch (listing.Status)
                {
                    case ListingStatus.ActiveListing:
                        pageUrl = string.Format("{0}/{1}&ListingName={2}",
                            RewriterUrlUtil.GetFullBasePath(), RewriteUrlHelper.GetPage(PageType.VisitorPropertyDetails), listing.ListingName);
                        break;
                    case ListingStatus.SoldListing:
                        if (!string.IsNullOrEmpty(RewriteUrlHelper.GetPage(PageType.VisitorSoldListingDetails)))
                            pageUrl = string.Format("{0}/{1}&ListingName={2}",
                                RewriterUrlUtil.GetFullBasePath(), RewriteUrlHelper.GetPage(PageType.VisitorSoldListingDetails), listing.ListingName);
                        break;
                    case ListingStatus.PreMarket:
                        if (!string.IsNullOrEmpty(RewriteUrlHelper.GetPage(PageType.VisitorPreMarketDetails)))
                            pageUrl = string.Format("{0}/{1}&ListingName={2}",
                                RewriterUrlUtil.GetFullBasePath(), RewriteUrlHelper.GetPage(PageType.VisitorPreMarketDetails), listing.ListingName);
                        break;
                }

                if (!string.IsNullOrEmpty(pageUrl))
                {
                    // The URL is made SEO-friendly before it is shortened.
                    pageUrl = pageUrl.ToSeoUrl(false);

                    // Shortens the link with the Google URL Shortener API using the GooglKey app
                    // setting. A GoogleApiException appends the full URL instead, and a reply
                    // without an Id appends nothing.
                    try
                    {
                        var serviceInitializer = new BaseClientService.Initializer();
                        serviceInitializer.ApiKey = ConfigurationManager.AppSettings["GooglKey"].ToString();
                        var urlshortenerService = new UrlshortenerService(serviceInitializer);
                        Url url = new Url { LongUrl = pageUrl };
                        url = urlshortenerService.Url.Insert(url).Execute();

                        if (!string.IsNullOrEmpty(url.Id))
                            messageToText += url.Id;
                    }
                    catch (GoogleApiException ex)
                    {
                        string variableObjectDump = ex.ToString();

                            // Sanitize the error message for HTML
                            variableObjectDump = variableObjectDump.Replace(Environment.NewLine, Environment.NewLine + "<br/>");
                            variableObjectDump = variableObjectDump.Replace("  ", " &nbsp;");

                        messageToText += pageUrl;
                    }
                }
            }

            // The visitor's message is added only when SendMessageInText is set.
            if (SendMessageInText && OtherDetails.ContainsKey("Message"))
            {
                messageToText += OtherDetails["Message"];
            }

            // Turns HTML line breaks into CRLF for the text message.
            messageToText = messageToText.Replace("<br />", "\r\n");

            string url1 = this.BaseUrl;

            string emailBodyHTML = EmailUtilities.EmailMainHtml(url1, contactDetails, null, SiteId, providedFullUrl);

            // With the prefix "Site: ", the description "Contact request" and the extra subject "
            // #2", the subject is "Site: Contact request #2"; null parts format as empty.
            string subject = string.Format("{0}{1}{2}", this.MailSubjectPre, this.ActivityDescription, this.AdditionalSubject);

            string managingAgentTextPhoneNumber = String.Empty;
            string managingAgentEmail = String.Empty;

            // Only whether SendEmailsToManagingAgent is non-empty matters, not its value.
            string useAgentEmailAndTextOnly = this.SiteId.Settings().Key("SendEmailsToManagingAgent");
            string globalEmailCc = this.GlobalEmailCc;

            // A GlobalEmailCc given by the caller takes precedence over the site setting.
            if (string.IsNullOrEmpty(globalEmailCc))
                globalEmailCc = this.SiteId.Settings().Key("GlobalEmailCc");

            if (contact != null && contact.MemberSite != null)
            {

                // The agent's first online business email becomes the managing agent address.
                // Online TextMessage-type addresses have "-", "(", ")" and spaces removed and are
                // joined with commas as the text recipients.
                managingAgentEmail = contact.MemberSite.Member.ContactablePersonForSite(SiteId)
                                        .PersonEmails.Where(pe => pe.Email.EmailType.Equals(EmailType.Business)
                                        && pe.Email.ShowOnline == true)
                                        .Select(pe => pe.Email.EmailAddres).FirstOrDefault();

                List<string> mangingAgentPhone = contact.MemberSite.Member.ContactablePersonForSite(SiteId)
                            .PersonEmails.Where(pe => pe.Email.EmailType.Equals(EmailType.TextMessage)
                            && pe.Email.ShowOnline == true)
                            .Select(pe => pe.Email.EmailAddres.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", "").Trim()).ToList();

                managingAgentTextPhoneNumber = string.Join(",", mangingAgentPhone);
            }

            if (this.SiteLaunched && CurrentSite.IsEnabled)
            {
                if (!this.OverrideManagingAgent)
                {
                    // With SendEmailsToManagingAgent set and an agent email present, the agent
                    // replaces EmailTo; otherwise the agent email is appended to the CC list.
                    // OverrideManagingAgent skips both.
                    if (!string.IsNullOrEmpty(useAgentEmailAndTextOnly) && !string.IsNullOrEmpty(managingAgentEmail))
                    {
                        EmailTo = managingAgentEmail;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(managingAgentEmail))
                            if (!string.IsNullOrEmpty(globalEmailCc))
                                globalEmailCc = string.Format("{0},{1}", globalEmailCc, managingAgentEmail);
                            else
                                globalEmailCc = managingAgentEmail;
                    }
                }

                if (!this.OverrideManagingAgent && !string.IsNullOrEmpty(useAgentEmailAndTextOnly) && !string.IsNullOrEmpty(managingAgentTextPhoneNumber))
                {
                    if (!string.IsNullOrEmpty(this.SendTextTo))
                    {
                        // The duplicate check is a substring search for the whole joined agent
                        // list within SendTextTo.
                        if (SendTextTo.IndexOf(managingAgentTextPhoneNumber) == -1)//avoid duplicate.
                            SendTextTo = string.Format("{0},{1}", SendTextTo, managingAgentTextPhoneNumber);
                    }
                    else
                        SendTextTo = managingAgentTextPhoneNumber;
                }

                // Records the recipients on the activity. EmailTo "a" with CC "b,c" gives "a,b,c".
                // When EmailTo equals the CC list nothing is recorded, and two empty values give
                // "," of length 1, which is also skipped.
                string ss = "";
                if (EmailTo != globalEmailCc)
                    ss = string.Format("{0},{1}", EmailTo, globalEmailCc);
                if (ss.Length > 1)
                {
                    activity1.EmailSentTo = ss;
                    activity1.SaveOrUpdate();
                }

                bool ignoreNotification = false;
                string contactActivityIgnoreNotificationString = SiteId.Settings().Key("ContactActivityIgnoreNotification");
                // Notification is skipped when the activity type's name appears anywhere in
                // ContactActivityIgnoreNotification, as a substring match.
                if (!string.IsNullOrEmpty(contactActivityIgnoreNotificationString) && (contactActivityIgnoreNotificationString.IndexOf(activity1.ActivityType.ToString())>=0))
                {
                    ignoreNotification = true;
                }

                // Everything below, including event submission, requires a visitor email.
                if (!string.IsNullOrEmpty(this.Email))
                {
                    if (!ignoreNotification)
                    {
                        // Event submission and local activity processing are logged on failure and
                        // do not stop the emails.
                        try
                        {
                            var fbsService = FollowUpBossService.Create();
                            fbsService.SubmitEvent(FollowUpBoss.CreateEvent(contact, activity1, BaseUrl,
                                DetailsPageUrl));

                            // Process activity for internal analytics.
                            var processActivity = new elreRelFollowUpBossService(this.SiteId);

                            LocalEvent activityEvent = LocalEvent.CreateContactEvent(
                                contact, activity1.ActivityType, activity1.ActivityDescription,
                                BaseUrl, activity1.OtherDetails, this.DetailsPageUrl);


                            processActivity.ProcessActivity(activityEvent);
                        }
                        catch (Exception ex)
                        {
                            ralmeVio.DataCore.ObjectDumper.Error(ex);
                        }

                        if (!string.IsNullOrEmpty(globalEmailCc))
                            EmailUtilities.SendEmail(Email, EmailTo, globalEmailCc, subject, emailBodyHTML);
                        else
                            EmailUtilities.SendEmail(Email, EmailTo, subject, emailBodyHTML);

                        // The text message is sent as an email with an empty subject.
                        if (!string.IsNullOrEmpty(SendTextTo))
                            EmailUtilities.SendEmail(Email, SendTextTo, string.Empty, messageToText);
                    }
                }
            }
            else
            {
                // For a site that is not launched or not enabled, only the GlobalEmailBcc address
                // gets the email; no text is sent and no event is submitted.
                if (!string.IsNullOrEmpty(Email))
                    EmailUtilities.SendEmail(Email, ConfigurationManager.AppSettings["GlobalEmailBcc"], subject, emailBodyHTML);
            }
        }
    }
}
