namespace ralmeVio.Notifications
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Web;
    using System.Web.Configuration;

    using Google;
    using Google.Apis.Urlshortener.v1;
    using Google.Apis.Urlshortener.v1.Data;
    using ralmeVio.CMS;
    using ralmeVio.Data;
    using ralmeVio.Data.DataContext;
    using ralmeVio.Data.Entities;
    using ralmeVio.DataCore;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.Web;

    /// <summary>
    /// Every member is static, so settingOverrides, isAutomated and nsList are shared by all calls
    /// in the process, and a value set by one run (for example a RETS connection string from a
    /// manual search) stays in effect for later calls.
    /// </summary>
    public class Notifications
    {
        /// <summary>
        /// Acts only when the app setting is empty. It then stores the built-in RETS connection
        /// string through the property setter, so GetSetting returns that override from then on. In
        /// that case the write is unconditional, so it replaces any connection string stored
        /// earlier through the setter.
        /// </summary>
        private static void GetRETSConnectionString()
        {
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVo_RETSConnectionString"]))
            {
                RETSConnectionString = "Data Source=dev1\\sql2008;Initial Catalog=syriVo_RETS;Persist Security Info=True;User ID=sa; Password=YOUR_PASSWORD";
            }
        }

        /// <summary>
        /// Same pattern as GetRETSConnectionString for the CMS connection: it writes the built-in
        /// default into the override dictionary only when the app setting is empty, and leaves the
        /// config value in charge otherwise.
        /// </summary>
        private static void GetCMSConnectionString()
        {
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVo_CMSConnectionString"]))
                CMSConnectionString = "Data Source=dev1\\sql2008;Initial Catalog=syriVo_CMS;Persist Security Info=True;User ID=sa; Password=YOUR_PASSWORD";
        }

        /// <summary>
        /// When no location is configured, it points to CriteriaStruct.xml in the directory of the
        /// executing assembly; for an assembly loaded from a folder F that gives
        /// F\CriteriaStruct.xml.
        /// </summary>
        private static void GetCriteriaStructDictionaryLocation()
        {
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["CriteriaStructDictionaryLocation"]))
            {
                CriteriaStructDictionaryLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\CriteriaStruct.xml";
            }
        }

        /// <summary>
        /// Falls back to port "25" only when the MailPort app setting is empty. The value is kept
        /// as a string because the override dictionary stores strings.
        /// </summary>
        private static void GetMailPort()
        {
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["MailPort"]))
            {
                MailPort = "25";
            }
        }

        /// <summary>
        /// Stores the built-in mail server name as an override when the MailServer app setting is
        /// empty; a configured value is left untouched and read through GetSetting.
        /// </summary>
        private static void GetMailServer()
        {
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["MailServer"]))
            {
                MailServer = "dev1";
            }
        }

        /// <summary>
        /// Returns the listing name unchanged. Every listing-name use in this class goes through it
        /// (detail-page URLs and the "{LISTINGNAME}" text), so a change here alters both links and
        /// visible names at once.
        /// </summary>
        public static string PrivateListingName(string listingName)
        {
            return listingName;
        }

        #region Properties
        /// <summary>
        /// In-process overrides keyed by app-setting name. They take precedence over
        /// ConfigurationManager.AppSettings, but only while non-empty. Nothing ever removes an
        /// entry; storing an empty string is the way to fall back to the config file.
        /// </summary>
        private static readonly Dictionary<string, string> settingOverrides = new Dictionary<string, string>();

        /// <summary>
        /// Lookup order is override, then app setting. An override that is null or empty is
        /// skipped, so SetSetting(key, "") makes the key fall through to the config file again.
        /// </summary>
        private static string GetSetting(string key)
        {
            string value;
            // TryGetValue also guards against a missing key; without the IsNullOrEmpty test an
            // explicitly blanked override would hide the configured value.
            if (settingOverrides.TryGetValue(key, out value) && !string.IsNullOrEmpty(value))
                return value;
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// Overwrites any existing entry for the key. Indexer assignment on a Dictionary adds or
        /// replaces, so repeated sets never throw for duplicates.
        /// </summary>
        private static void SetSetting(string key, string value)
        {
            settingOverrides[key] = value;
        }

        /// <summary>
        /// The getter first makes sure a value exists: if neither an override nor an app setting is
        /// present, it stores the default as an override, so later reads are served from the
        /// dictionary.
        /// </summary>
        private static string CMSConnectionString
        {
            get
            {
                // GetSetting is called twice. The first call decides whether to seed the default,
                // and the second returns whichever value won after seeding.
                if (string.IsNullOrEmpty(GetSetting("syriVo_CMSConnectionString")))
                    SetSetting("syriVo_CMSConnectionString", "Data Source=dev1\\sql2008;Initial Catalog=syriVo_CMS;Persist Security Info=True;User ID=sa; Password=YOUR_PASSWORD");
                return GetSetting("syriVo_CMSConnectionString");
            }
            set
            {
                SetSetting("syriVo_CMSConnectionString", value);
            }
        }
        /// <summary>
        /// Same seed-then-read pattern as CMSConnectionString, with the default XML path next to
        /// the executing assembly; the setter lets callers point to another file for the rest of
        /// the process.
        /// </summary>
        private static string CriteriaStructDictionaryLocation
        {
            get
            {
                if (string.IsNullOrEmpty(GetSetting("CriteriaStructDictionaryLocation")))
                {
                    SetSetting("CriteriaStructDictionaryLocation", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\CriteriaStruct.xml");
                }
                return GetSetting("CriteriaStructDictionaryLocation");
            }
            set
            {
                SetSetting("CriteriaStructDictionaryLocation", value);
            }
        }
        /// <summary>
        /// Returns the mail port as text, seeded with "25" when nothing is configured or
        /// overridden; callers that need a number must parse it themselves.
        /// </summary>
        private static string MailPort
        {
            get
            {
                if (string.IsNullOrEmpty(GetSetting("MailPort")))
                {
                    SetSetting("MailPort", "25");
                }
                return GetSetting("MailPort");
            }
            set
            {
                SetSetting("MailPort", value);
            }
        }

        /// <summary>
        /// Mail server name with the same fallback chain: override, then app setting, then the
        /// built-in default stored as an override.
        /// </summary>
        private static string MailServer
        {
            get
            {
                if (string.IsNullOrEmpty(GetSetting("MailServer")))
                {
                    SetSetting("MailServer", "dev1");
                }
                return GetSetting("MailServer");
            }
            set
            {
                SetSetting("MailServer", value);
            }
        }
        /// <summary>
        /// Connection string used by DefaultMediaImage, ListingDescription and
        /// GetListingInfoFromDb. SendToContact replaces it through the setter when a caller
        /// supplies a connection string, and that replacement lasts for the rest of the process.
        /// </summary>
        private static string RETSConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(GetSetting("syriVo_RETSConnectionString")))
                    SetSetting("syriVo_RETSConnectionString", "Data Source=dev1\\sql2008;Initial Catalog=syriVo_RETS;Persist Security Info=True;User ID=sa; Password=YOUR_PASSWORD");
                return GetSetting("syriVo_RETSConnectionString");
            }
            set
            {
                SetSetting("syriVo_RETSConnectionString", value);
            }
        }
        /// <summary>
        /// Unlike CriteriaStructDictionaryLocation, this reads the app setting directly and ignores
        /// both overrides and the default path, so it can be null when the key is not configured.
        /// </summary>
        private static string StorageFile
        {
            get
            {
                return ConfigurationManager.AppSettings["CriteriaStructDictionaryLocation"];
            }
        }
        /// <summary>
        /// Always "On"; it is passed to the Listing query methods for the showWebsiteListingsFirst
        /// argument.
        /// </summary>
        private static string ShowWebsiteListingsFirst
        {
            get
            {
                return "On";
            }
        }
        #endregion

        /// <summary>
        /// Backing field for IsAutomated. Only SendAll() assigns it, always to true, and nothing in
        /// this class sets it back, so once an automated run has happened every later call in the
        /// same process behaves as automated.
        /// </summary>
        private static bool isAutomated;

        /// <summary>
        /// Per-scheduled-email record collected by SendCampaignEmails and rendered by
        /// SendEmailCampaignsSummary. It is a struct holding a List reference, so copies share the
        /// same ContactEmails list.
        /// </summary>
        private struct SentEmailSummary
        {
            public string EmailSubject;
            public List<string> ContactEmails;
            public string SiteName;
            public string CampaignName;
        }

        /// <summary>
        /// Define list with the sent notifications
        /// </summary>
        private static List<NotificationSummary> nsList { get; set; }
        /// <summary>
        /// Changes SendNotification in two places: it picks the ContactActivity type written for
        /// each send, and it controls whether the activity is deleted when nothing was sent.
        /// </summary>
        private static bool IsAutomated
        {
            get { return isAutomated; }
            set { isAutomated = value; }
        }
        /// <summary>
        /// The scheduled entry point. The order matters: the summary list must exist before sending
        /// so errors can be recorded; ExpireIn is decremented only after sending, so this run
        /// judges eligibility on the previous counts; the summary goes last so it also lists
        /// ExpireIn update errors.
        /// </summary>
        public static void SendAll()
        {
            // A fresh list per run. AddNotificationErrorToSummary ignores errors while nsList is
            // null, so without this line no failures from the run would be reported.
            nsList = new List<NotificationSummary>();
            IsAutomated = true;
            // An empty connection string makes SendToContact keep whatever RETSConnectionString
            // already resolves to.
            SendAll(string.Empty);
            // Runs once per automated run. A notification with ExpireIn 3 reaches 0 after three
            // runs, and the eligibility filter in SendToContact then requires a future ExpiryDate
            // for it.
            AlterExpireInPeriod();
            // SendNotificationSummary iterates the list directly, so it relies on the list created
            // above being non-null.
            SendNotificationSummary(nsList);
        }

        /// <summary>
        /// Convenience overload that respects each notification's period (ignorePeriod false).
        /// </summary>
        public static void SendAll(string connectionString)
        {
            SendAll(false, connectionString);
        }
        /// <summary>
        /// Send all active notifications.
        /// </summary>
        public static void SendAll(bool ignorePeriod, string connectionString)
        {
            // A null contact id selects the "all notifications" branch of SendToContact instead of
            // a single contact.
            SendToContact(null, ignorePeriod, connectionString);
        }

        /// <summary>
        /// Only send notifications to the list of contacts informed
        /// </summary>
        /// <param name="contacts"></param>
        public static void SendToContacts(List<Contact> contacts, bool ignorePeriod)
        {
            // Each contact is processed independently through SendToContact with an empty
            // connection string, so the RETS connection already in effect is reused for every
            // contact.
            if (contacts.Count > 0)
            {
                foreach (Contact contact in contacts)
                {
                    SendToContact(contact.Id, ignorePeriod, string.Empty);
                }
            }
        }

        /// <summary>
        /// Send notification to the contact specified
        /// </summary>
        /// <param name="contactId">Int with the Id of the Contact</param>
        public static void SendToContact(int? contactId, bool ignorePeriod, string connectionString)
        {
            // Set the connectionString as informed on Manual Search for Notifications!
            if (!string.IsNullOrEmpty(connectionString))
                RETSConnectionString = connectionString;

            // Two modes. With a contact id, only that contact's notifications are checked, and
            // each one is saved first. With null, every auto-updating, unexpired notification in
            // the system is checked in ascending Id order.
            if (contactId != null)
            {
                // A missing contact, or one whose Id is 0, is skipped silently; nothing is added
                // to the summary for it.
                Contact contact = Contact.GetContactById((int)contactId);
                if (contact != null && contact.Id != 0)
                {
                    CheckNotificationsForContact(contact, ignorePeriod);
                }
            }
            else
            {
                // Eligible notifications: ExpiryDate absent or not yet passed, AutoUpdates true,
                // and either ExpireIn non-zero or, when it is 0, an ExpiryDate still in the
                // future. A null ExpireIn compares unequal to 0 in C# lifted comparison, so it
                // passes the last test. Ordering by Id gives a stable processing order across
                // runs.
                var cnList =
                    ContactNotification.ListNotifications(null, string.Empty)
                    .Where(cn =>
                        (!cn.ExpiryDate.HasValue || cn.ExpiryDate.Value >= DateTime.Now)
                            && cn.AutoUpdates.Value == true
                                && (cn.ExpireIn != 0 || (cn.ExpireIn == 0 && cn.ExpiryDate.HasValue && cn.ExpiryDate.Value >= DateTime.Now)))
                    .OrderBy(cn => cn.Id).ToList();
                foreach (ContactNotification cn in cnList)
                {
                    // Wrapping each notification separately means a failure (for example a missing
                    // ContactSavedSearch) is recorded in the summary and the loop moves on to the
                    // next one.
                    try
                    {
                        CheckCurrentNotification(cn.ContactSavedSearch.Contact, cn, ignorePeriod);
                    }
                    catch (Exception ex)
                    {
                        AddNotificationErrorToSummary(nsList, cn, ex.Message);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Send notification to a list of passed notification ids.
        /// </summary>
        /// <param name="notificationIds"></param>
        public static void SendNotifications(List<string> notificationIds, bool ignorePeriod)
        {
            // Ids arrive as strings. Blank or non-numeric entries and notifications without a
            // saved search or contact are skipped silently, and errors raised while checking or
            // sending are caught inside CheckCurrentNotification and SendNotification.
            foreach (string notificationId in notificationIds)
            {
                int cnId;
                if (string.IsNullOrEmpty(notificationId))
                    continue;

                if (!int.TryParse(notificationId, out cnId))
                    continue;

                ContactNotification cn = ContactNotification.GetNotificationById(cnId);

                // Sanity
                if (cn == null || cn.ContactSavedSearch == null || cn.ContactSavedSearch.Contact == null)
                    continue;

                Contact contact = cn.ContactSavedSearch.Contact;

                // Goes through the same period and frequency rules as the automated run unless
                // ignorePeriod is true.
                CheckCurrentNotification(contact, cn, ignorePeriod);
            }
        }

        /// <summary>
        /// Check the Contact for notifications available
        /// </summary>
        private static void CheckNotificationsForContact(Contact contact, bool ignorePeriod)
        {
            // For a single contact, each notification is first checked against its subscription
            // period when the period is honoured, then saved, then handed to
            // CheckCurrentNotification.
            List<ContactNotification> cnList = ContactNotification.GetNotificationsForContact(contact.Id);
            foreach (ContactNotification cn in cnList)
            {
                // With ignorePeriod true, AutoUpdates is left as it is, and
                // CheckCurrentNotification will send regardless of it.
                if (!ignorePeriod)
                {
                    bool ok = true;
                    if (!cn.ExpiryDate.HasValue)
                    {
                        // Without an ExpiryDate the end of the period is DateSaved plus ExpireIn
                        // days. For example, saved on day D with ExpireIn 30, the period ends on
                        // D+30 and today past that date turns AutoUpdates off.
                        DateTime dt = cn.DateSaved.Value.AddDays(cn.ExpireIn.Value);
                        if (DateTime.Today > dt.Date)
                            ok = false;
                    }
                    else
                    {
                        if (DateTime.Today > cn.ExpiryDate.Value.Date)
                        {
                            ok = false;
                        }
                    }
                    // Turning AutoUpdates off rather than deleting keeps the notification. It also
                    // blocks future sends, because CheckCurrentNotification requires AutoUpdates
                    // == true when the period is honoured.
                    if (!ok)
                    {
                        // if subscription period is over, set it to notautoupdate or disable it.
                        cn.AutoUpdates = false;
                    }
                }
                // The save happens on every pass, even when nothing changed, so an AutoUpdates
                // change is stored before any send is attempted.
                cn.Save();
                CheckCurrentNotification(contact, cn, ignorePeriod);
            }
        }

        /// <summary>
        /// Called through all the notifications is the db.
        /// </summary>
        private static void CheckCurrentNotification(Contact contact, ContactNotification cn, bool ignorePeriod)
        {
            // The day is captured once so all the checks below compare against the same date, even
            // if the run crosses midnight.
            DateTime dtToday = DateTime.Today;

            //If only ExpireIn has value.
            if (!cn.ExpiryDate.HasValue)
            {
                // An ExpiryDate is derived from DateSaved plus ExpireIn only while it is absent.
                // Once stored it is never recomputed here, so later decrements of ExpireIn by
                // AlterExpireInPeriod do not move it.
                if (cn.DateSaved.HasValue)
                {
                    if (cn.ExpireIn.HasValue)
                    {
                        cn.ExpiryDate = cn.DateSaved.Value.AddDays(cn.ExpireIn.Value);
                    }
                    cn.Save();
                }
            }

            try
            {
                // Manual sends with ignorePeriod true skip the expiry, AutoUpdates and frequency
                // checks entirely and always attempt a send.
                if (ignorePeriod)
                {
                    SendNotification(cn, contact);
                }
                else
                {
                    //if valid period
                    if (cn.ExpiryDate.HasValue && dtToday < cn.ExpiryDate.Value.Date && cn.AutoUpdates == true)
                    {
                        // Frequency rules (inside a valid period: today strictly before the
                        // ExpiryDate day and AutoUpdates true; on the expiry day itself nothing is
                        // sent). MultipleDay sends on every call; Daily, Weekly and Monthly send
                        // at most once per calendar day, guarded by LastSent, which
                        // SendNotification sets to today after sending. An unknown or empty
                        // Frequency sends nothing.
                        if (!string.IsNullOrEmpty(cn.Frequency))
                        {
                            switch (cn.Frequency)
                            {
                                // No LastSent guard, so each run that reaches this notification
                                // sends again, even several times in one day.
                                case "MultipleDay":
                                    SendNotification(cn, contact);
                                    break;
                                case "Daily":
                                    {
                                        // Sends on the first run after the day changes: LastSent
                                        // yesterday or never means send, LastSent today means
                                        // skip.
                                        if (!cn.LastSent.HasValue)
                                        {
                                            SendNotification(cn, contact);
                                        }
                                        else if (cn.LastSent.Value.Date < DateTime.Today.Date)
                                            SendNotification(cn, contact);
                                    }
                                    break;
                                case "Weekly":
                                    // FrequencyDays must hold an English day name exactly as
                                    // DayOfWeek.ToString() produces it, such as "Monday"; any
                                    // other value never matches, so the notification is never
                                    // sent.
                                    bool isLastDays = cn.FrequencyDays.Equals(dtToday.DayOfWeek.ToString()) && (!cn.LastSent.HasValue || cn.LastSent.Value.Date < DateTime.Today.Date);
                                    if (isLastDays) SendNotification(cn, contact);
                                    break;
                                case "Monthly":
                                    // Only "FirstDay" (day 1) and "MiddleOfTheMonth" (day 15) are
                                    // recognised. If no run happens on that day, that month's
                                    // email is not sent later.
                                    switch (cn.FrequencyDays)
                                    {
                                        case "FirstDay":
                                            if (dtToday.Day.Equals(1) && (!cn.LastSent.HasValue || cn.LastSent.Value.Date < DateTime.Today.Date))
                                                SendNotification(cn, contact);
                                            break;
                                        case "MiddleOfTheMonth":
                                            if (dtToday.Day.Equals(15) && (!cn.LastSent.HasValue || cn.LastSent.Value.Date < DateTime.Today.Date))
                                                SendNotification(cn, contact);
                                            break;
                                    }
                                    break;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Uses the full exception text, so the summary row carries the stack trace.
                // Because of this catch, a failing notification never stops the callers' loops.
                AddNotificationErrorToSummary(nsList, cn, "CheckCurrentNotification: " + ex.ToString());
                return;
            }

        }

        /// <summary>
        /// The site setting must parse as a bool; a missing or unparsable value leaves the default
        /// false, so the agent is copied only when it is explicitly "true" (case-insensitive, as
        /// bool.TryParse accepts).
        /// </summary>
        private static bool NotificationSendBCCToAgent(int siteId)
        {
            bool NotificationSendBCCToAgent = false;
            string vNotificationSendBCCToAgent = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(siteId).Key("NotificationSendBCCToAgent");
            if (!string.IsNullOrEmpty(vNotificationSendBCCToAgent))
                bool.TryParse(vNotificationSendBCCToAgent, out NotificationSendBCCToAgent);
            return NotificationSendBCCToAgent;
        }

        /// <summary>
        /// Builds a sign-in link. The base URL is stripped from the redirect so only the path
        /// travels, the path is URL-encoded, the query "userId=..&amp;siteId=..&amp;redirectUrl=.."
        /// is encrypted, and the result goes in the k parameter of siterequest.ashx on the same
        /// base URL. For example, a redirect of {base}/property/X/ travels as %2fproperty%2fX%2f
        /// inside the encrypted text.
        /// </summary>
        private static string AutoLoginUrl(int siteId, int contactId, string baseUrl, string redirectUrl)
        {
            string encryptedUrl = EncryptDecrypt.Encrypt(
                string.Format("userId={0}&siteId={1}&redirectUrl={2}"
                , contactId, siteId
                 , HttpUtility.UrlEncode(redirectUrl.Replace(baseUrl, ""))), true);
            return baseUrl + "/siterequest.ashx?k=" + encryptedUrl;
        }

        /// <summary>
        /// Send one particular notification.
        /// </summary>
        /// <param name="cn">Notification info</param>
        /// <param name="contact">Contact Profile</param>
        private static void SendNotification(ContactNotification cn, Contact contact)
        {
            // The outer catch at the end only writes to the console, so failures not caught by an
            // inner block never reach the notification summary.
            try
            {
                if (contact.SiteId == null)
                    return;

                int siteId;
                siteId = Convert.ToInt32(contact.SiteId);

                // Auto-login is on only when the site setting is exactly "On"; any other casing or
                // value falls back to plain links.
                bool MyAccountAutoLogin = "On".Equals(Setting.SiteSettings(siteId).Key("MyAccountAutoLogin"));

                Site contactSite = Site.GetSiteById(siteId);

                // The first site page whose alias matches either of the two saved-search names
                // case-insensitively; it is null when neither exists.
                string sPageAliasSavedSearch = contactSite.SitePages
                    .Where(pa => pa.PageAlias.ToLower() == "myaccountsavedsearches" || pa.PageAlias.ToLower() == "buyerssavedsearches")
                    .Select(pa => pa.PageAlias).FirstOrDefault();

                string sPageAliasUnsubscribe = contactSite.SitePages
                    .Where(pa => pa.PageAlias.ToLower() == "myaccountunsubscribe" || pa.PageAlias.ToLower() == "unsubscribe")
                    .Select(pa => pa.PageAlias).FirstOrDefault();

                // The site's HomeUrl is preferred. Otherwise the first alias whose URL does not
                // start with one of the listed local, development, beta or test prefixes is used,
                // so links in emails point at a public address.
                string sHomeUrl = contactSite.HomeUrl;
                if (string.IsNullOrEmpty(sHomeUrl))
                {
                    sHomeUrl = contactSite.SiteAlias.Where(sa => !sa.Url.StartsWith("http://localhost") && !sa.Url.StartsWith("http://dev-workstation-a.example") && !sa.Url.StartsWith("http://dev-workstation-b.example") && !sa.Url.StartsWith("http://beta.listings-site.example") && !sa.Url.StartsWith("http://test.listings-site.example") && !sa.Url.StartsWith("http://development.listings-site.example")).Select(sa => sa.Url).FirstOrDefault();
                }
                // A single trailing slash is removed so later concatenations such as sHomeUrl +
                // "/property/" do not produce a double slash.
                if (sHomeUrl != null && sHomeUrl.EndsWith("/")) sHomeUrl = sHomeUrl.Remove(sHomeUrl.LastIndexOf("/"));

                // Checked before any activity or listing work, so a contact without an email
                // address costs no database writes.
                if (contact.ContactEmail == null || contact.ContactEmail.Email == null || string.IsNullOrEmpty(contact.ContactEmail.Email.EmailAddres))
                {
                    AddNotificationErrorToSummary(nsList, cn, "Invalid Contact! No Email address");
                    return;
                }

                // Ensures default values exist for settings that are not configured, before the
                // listing queries below run.
                GetCMSConnectionString();
                GetCriteriaStructDictionaryLocation();

                GetMailServer();
                GetMailPort();

                // Checked after the email test so each failure reason gets its own summary
                // message.
                if (string.IsNullOrEmpty(sHomeUrl))
                {
                    AddNotificationErrorToSummary(nsList, cn, "No Home Url defined for website: " + contactSite.Name);
                    return;
                }

                // The activity is created before the listings are fetched so its Id can be stamped
                // on every ContactActivitiesSentListing row. If no listings turn up, it is deleted
                // again below.
                ContactActivity contactActivity = null;
                try
                {
                    string desc = "Sent Notification for saved search: " + cn.ContactSavedSearch.SearchName;
                    contactActivity = Factory<calviNoDataContext>.GetNewEntity<ContactActivity, int>();
                    contactActivity.ActivityDate = DateTime.Today;
                    // Automated runs record the ContactRequestedCMA type and manual runs record
                    // ContactRequestedSavedSearch. The choice follows IsAutomated, which stays
                    // true after the first SendAll() in the process.
                    contactActivity.ActivityType = IsAutomated ? ContactActivityType.ContactRequestedCMA : ContactActivityType.ContactRequestedSavedSearch;
                    contactActivity.ActivityDescription = desc;
                    contactActivity.Status = ActivityStatus.MustCall;
                    contactActivity.Contact = contact;
                    contactActivity.ContactID = contact.Id;
                    contactActivity.SaveOrUpdate();
                }
                catch (Exception ex)
                {
                    AddNotificationErrorToSummary(nsList, cn, "Add AgentSendEmail Activity: " + ex.ToString());
                    return;
                }

                if (contact.SiteId == null)
                {
                    return;
                }

                // The Email page supplies the HTML shell for the message. GetPageByType is called
                // twice per test, once for the null check and once for the Id.
                int emailTemplatePage = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.Email) != null ? ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.Email).Id : 0;

                // Looked up with a fallback from BuyersSavedSearches to MySearches, and stays 0 if
                // neither page exists.
                int templatePageId = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.BuyersSavedSearches) != null ? ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.BuyersSavedSearches).Id : 0;
                if (templatePageId == 0)
                    templatePageId = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.MySearches) != null ? ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.MySearches).Id : 0;

                // Without an Email page there is no shell for the message, so the notification is
                // abandoned and the activity created above is left in place.
                if (emailTemplatePage == 0)
                {
                    AddNotificationErrorToSummary(nsList, cn, "No Email Template defined for website: " + contactSite.Name);
                    return;
                }

                string emailTemplate = string.Empty;
                string sCriteria = string.Empty;
                string sBasicCriteria = string.Empty;
                List<OrderByStruct> orderByListApply = new List<OrderByStruct>();
                try
                {
                    // The site's DefaultCriteria setting must hold a numeric SearchExpression id.
                    // A missing or non-numeric value throws, and the catch below reports it as
                    // "Create Criteria".
                    emailTemplate = ralmeVio.CMS.Data.Entities.SearchExpression.GetSearchExpressionById(int.Parse(Setting.SiteSettings(siteId).Key("DefaultCriteria").ToString())).Expression;
                    // Criteria use the form (Field@Operator@Value), joined by And/Or. Encoded
                    // spaces are turned back into spaces before combining.
                    sCriteria = Criteria.DecodeCriteriaToExpression(cn.ContactSavedSearch.SearchCriteria).Replace("%20", " ");

                    if (!string.IsNullOrEmpty(emailTemplate))
                    {
                        // Saved criteria (X@Equal@1) and site default (Y@Equal@2) give
                        // ((X@Equal@1)And(Y@Equal@2)). With no saved criteria, the default alone
                        // is used.
                        sCriteria = (!string.IsNullOrEmpty(sCriteria) ? "(" + sCriteria + "And" + emailTemplate + ")" : emailTemplate);
                    }

                    // The version without the photo requirement is kept for the total counts, so
                    // "more than 10" compares against every match, not just listings with photos.
                    sBasicCriteria = sCriteria;

                    // in case a contact selects websites that allow to send emails with no photos, this MUST be corrected.
                    sCriteria = "(" + sCriteria + "And(WithPhotos@Equal@True))";

                    // Newest listing date first, so the capped lists below hold the most recent
                    // listings.
                    orderByListApply = new List<OrderByStruct>();
                    orderByListApply.Add(new OrderByStruct("ListingDatesListDateTime", OrderDirection.Descending));
                }
                catch (Exception ex)
                {
                    AddNotificationErrorToSummary(nsList, cn, "Create Criteria: " + ex.Message);
                    return;
                }

                // Only read when the contact has a site. A missing or unparsable setting keeps
                // false, which limits the first list to new listings and the heading to "New
                // Listings".
                bool getUpdatedListingsForNotifications = false;
                if (contact.SiteId != null)
                {
                    bool.TryParse(Setting.SiteSettings(siteId).Key("GetUpdatedListingsForNotifications"), out getUpdatedListingsForNotifications);
                }
                // Each query is passed 10, the same number the "more than 10" note further down
                // tests the loop counters against.
                List<Listing> lList = Listing.ListForNotification(cn, sCriteria, orderByListApply, 10, siteId, ShowWebsiteListingsFirst, getUpdatedListingsForNotifications);
                // All three totals are counted with the same basic criteria and no notification,
                // so they come out equal.
                int countTotalListings = Listing.CountListingByCriteria(null, sBasicCriteria, siteId);
                List<Listing> lPriceReductionList = Listing.ListPriceReductionForNotification(cn, sCriteria, orderByListApply, 10, siteId, ShowWebsiteListingsFirst);
                int countTotalPriceReductions = Listing.CountListingByCriteria(null, sBasicCriteria, siteId);
                List<Listing> openHouseList = Listing.ListOpenHousesForNotification(cn, sCriteria, orderByListApply, 10, siteId, ShowWebsiteListingsFirst);
                int countTotalOpenHouses = Listing.CountListingByCriteria(null, sBasicCriteria, siteId);
                // Nothing to send: the pre-created activity is removed and "No New Listings" is
                // recorded. LastSent is not updated, so Daily, Weekly and Monthly notifications
                // are tried again on the next run.
                if (lList.Count == 0 && lPriceReductionList.Count == 0 && openHouseList.Count == 0)
                {
                    ContactActivity.Delete(contactActivity.Id);
                    AddNotificationErrorToSummary(nsList, cn, "No New Listings");
                    return;
                }

                String repeaterContent = string.Empty;

                // The "change criteria" link either signs the contact in through AutoLoginUrl or
                // points straight to the saved-searches page alias under the home URL.
                string sAutoLoginValue = MyAccountAutoLogin ? AutoLoginUrl(siteId, contact.Id, sHomeUrl, sPageAliasSavedSearch) : sHomeUrl + "/" + sPageAliasSavedSearch;

                string sMLNumberCriteria = string.Empty;

                foreach (string sCriteriaOnly in cn.ContactSavedSearch.SearchCriteria.Split('&'))
                {
                    if (sCriteriaOnly.IndexOf("PageId") == -1 && sCriteriaOnly.IndexOf("SiteId") == -1)
                        sMLNumberCriteria += sCriteriaOnly + "&";
                }

                try
                {
                    // The greeting uses the saved search's contact, which can differ from the
                    // contact parameter; a missing Person throws and is reported as "Add Header to
                    // RepeaterContent".
                    repeaterContent += "\r\n<br /><br />Hello " + cn.ContactSavedSearch.Contact.Person.FullName + ",";
                    repeaterContent += "\r\n<br /><br />We are pleased to provide you with a new set of available properties that match your search criteria.";

                    // The login block, including the stored username and password, is added only
                    // when the contact has a username.
                    if (cn.ContactSavedSearch.Contact.ContactUsername != null)
                    {
                        repeaterContent += "\r\n<br />If you wish to change the criteria or the frequency in which you are receiving these updates, please click on  the link below.";
                        repeaterContent += "\r\n<br /><br /><a href='" + sAutoLoginValue + "'>Click Here to Change your Search Criteria.</a>";
                        repeaterContent += "\r\n<br />Your login information is :";
                        repeaterContent += "\r\n<br /><b>Username:&nbsp;</b>" + cn.ContactSavedSearch.Contact.ContactUsername;
                        repeaterContent += "\r\n<br /><b>Password:&nbsp;</b>" + cn.ContactSavedSearch.Contact.ContactPassword;
                        repeaterContent += "\r\n<br />";
                    }

                    repeaterContent += "\r\n<br /><br />Regards,";

                    // The agent's name signs the email when the contact has a member with a
                    // person; the site name is used only when that chain is incomplete. A blank
                    // agent name leaves the signature empty.
                    if (contact.MemberSite != null && contact.MemberSite.Member != null && contact.MemberSite.Member.Person != null)
                    {
                        string agentName = contact.MemberSite.Member.Person.FirstName + " " + contact.MemberSite.Member.Person.LastName;
                        if (!string.IsNullOrEmpty(agentName.Trim()))
                        {
                            repeaterContent += "\r\n<br />";
                            repeaterContent += "<b>" + agentName + "</b>";
                            repeaterContent += "\r\n<br /><br />";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(contactSite?.Name))
                            repeaterContent += "\r\n<p>" + contactSite.Name + "</p>";
                    }
                }
                catch (Exception ex)
                {
                    AddNotificationErrorToSummary(nsList, cn, "Add Header to RepeaterContent: " + ex.ToString());
                    return;
                }

                // i, j and k count the rows rendered in each section. The "more than 10" note and
                // the final send decision depend on them, so each one is incremented only inside
                // its loop.
                int i = 0;
                string detailsLink = string.Empty;
                string repeaterContentListings = string.Empty;
                // A section, with its heading and table, is emitted only when its list has
                // listings, so an email may contain any mix of the three sections.
                if (lList.Count > 0)
                {
                    repeaterContentListings = "\r\n<br /><br />\r\n<h1>New Listings</h1>\r\n<table width='100%' border='0' cellpadding='5' cellspacing='0'>";
                    // The heading changes to "New / Updated Listings" when the site includes
                    // updated listings, matching the query flag above.
                    if (getUpdatedListingsForNotifications)
                        repeaterContentListings = "\r\n<br /><br />\r\n<h1>New / Updated Listings</h1>\r\n<table width='100%' border='0' cellpadding='5' cellspacing='0'>";

                    try
                    {
                        foreach (Listing l in lList)
                        {
                            i++;
                            // A property website URL for the listing, when the site enables it and
                            // one exists, replaces the default {home}/property/{name}/ link.
                            if (Setting.RedirectDetailsLinkToPropertyWebsite(siteId) &&
                                !string.IsNullOrEmpty(PropertyWebsite.CurrentPropertyWebsitesCached(siteId).GetURL(l.Id)))
                                detailsLink = PropertyWebsite.CurrentPropertyWebsitesCached(siteId).GetURL(l.Id);
                            else
                                detailsLink = sHomeUrl + "/property/" + PrivateListingName(l.ListingName) + "/";

                            bool ok;
                            // The setting is parsed again for every listing. With it on and an
                            // agent attached, the link gains ?CustomAgentPOC={memberId}, which
                            // assumes the link has no query string yet.
                            bool.TryParse(Setting.SiteSettings(siteId).Key("EnableAgentCustomPOC"), out ok);
                            if (ok && contact.MemberSite != null)
                            {
                                detailsLink += string.Format("?{0}={1}", "CustomAgentPOC", contact.MemberSite.MemberId);
                            }

                            // CreateRepeaterItem may also wrap the link in AutoLoginUrl when the
                            // site has auto-login on.
                            repeaterContentListings += CreateRepeaterItem(contactSite, l, cn, detailsLink, sHomeUrl);

                            // One record per rendered listing, written as the row is built and
                            // before the email goes out. The link to the activity is set only when
                            // the activity exists.
                            ContactActivitiesSentListing sent = new ContactActivitiesSentListing();
                            if (contactActivity != null)
                            {
                                sent.ContactActivityId = contactActivity.Id;
                            }
                            sent.ContactNotification = cn;
                            sent.ListingId = l.Id;
                            sent.DateSent = DateTime.Now;
                            ContactActivitiesSentListing.SaveOrUpdate(sent);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddNotificationErrorToSummary(nsList, cn, "Parse Listings: " + ex.ToString());
                        return;
                    }

                    repeaterContentListings += "\r\n</table>";
                }

                // The price-reduction section follows the same link, CustomAgentPOC and
                // record-keeping steps as the new-listings loop, but renders rows with a
                // struck-through old price.
                int j = 0;
                string priceReductionLink = string.Empty;
                string priceDetailsContent = string.Empty;
                if (lPriceReductionList.Count > 0)
                {
                    priceDetailsContent += "\r\n<br /><br />\r\n<h1>Price Reductions</h1>\r\n<table width='100%' border='0' cellpadding='5' cellspacing='0'>";
                    try
                    {
                        foreach (Listing l in lPriceReductionList)
                        {
                            j++;
                            if (Setting.RedirectDetailsLinkToPropertyWebsite(siteId) &&
                                !string.IsNullOrEmpty(PropertyWebsite.CurrentPropertyWebsitesCached(siteId).GetURL(l.Id)))
                                priceReductionLink = PropertyWebsite.CurrentPropertyWebsitesCached(siteId).GetURL(l.Id);
                            else
                                priceReductionLink = sHomeUrl + "/property/" + PrivateListingName(l.ListingName) + "/";

                            bool ok;
                            bool.TryParse(Setting.SiteSettings(siteId).Key("EnableAgentCustomPOC"), out ok);
                            if (ok && contact.MemberSite != null)
                            {
                                priceReductionLink += string.Format("?{0}={1}", "CustomAgentPOC", contact.MemberSite.MemberId);
                            }

                            priceDetailsContent += CreateRepeaterItemPriceReduction(contactSite, l, cn, priceReductionLink, sHomeUrl);

                            ContactActivitiesSentListing sent = new ContactActivitiesSentListing();
                            if (contactActivity != null)
                            {
                                sent.ContactActivityId = contactActivity.Id;
                            }
                            sent.ContactNotification = cn;
                            sent.ListingId = l.Id;
                            sent.DateSent = DateTime.Now;
                            ContactActivitiesSentListing.SaveOrUpdate(sent);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddNotificationErrorToSummary(nsList, cn, "Parse Listings: " + ex.ToString());
                        return;
                    }

                    priceDetailsContent += "\r\n</table>";
                }

                // The open-house section repeats the same steps. Its rows always show the full
                // address, because CreateRepeaterItemOpenHouses passes isOpenHouse true.
                int k = 0;
                string openHouseLink = string.Empty;
                string repeaterOpenHouseContent = string.Empty;
                if (openHouseList.Count > 0)
                {
                    repeaterOpenHouseContent += "\r\n<br /><br />\r\n<h1>Open Houses</h1>\r\n<table width='100%' border='0' cellpadding='5' cellspacing='0'>";
                    try
                    {
                        foreach (Listing l in openHouseList)
                        {
                            k++;
                            if (Setting.RedirectDetailsLinkToPropertyWebsite(siteId) &&
                                !string.IsNullOrEmpty(PropertyWebsite.CurrentPropertyWebsitesCached(siteId).GetURL(l.Id)))
                                openHouseLink = PropertyWebsite.CurrentPropertyWebsitesCached(siteId).GetURL(l.Id);
                            else
                                openHouseLink = sHomeUrl + "/property/" + PrivateListingName(l.ListingName) + "/";

                            bool ok;
                            bool.TryParse(Setting.SiteSettings(siteId).Key("EnableAgentCustomPOC"), out ok);
                            if (ok && contact.MemberSite != null)
                            {
                                openHouseLink += string.Format("?{0}={1}", "CustomAgentPOC", contact.MemberSite.MemberId);
                            }

                            repeaterOpenHouseContent += CreateRepeaterItemOpenHouses(contactSite, l, cn, openHouseLink, sHomeUrl);

                            ContactActivitiesSentListing sent = new ContactActivitiesSentListing();
                            if (contactActivity != null)
                            {
                                sent.ContactActivityId = contactActivity.Id;
                            }
                            sent.ContactNotification = cn;
                            sent.ListingId = l.Id;
                            sent.DateSent = DateTime.Now;
                            ContactActivitiesSentListing.SaveOrUpdate(sent);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddNotificationErrorToSummary(nsList, cn, "Parse Listings: " + ex.ToString());
                        return;
                    }

                    repeaterOpenHouseContent += "\r\n</table>";
                }

                // Section order in the email: greeting and signature, new listings, price
                // reductions, open houses.
                string repeaterContentBuilded = repeaterContent + repeaterContentListings + priceDetailsContent + repeaterOpenHouseContent;

                // The unsubscribe page gets both the contact and notification ids. If no
                // unsubscribe alias was found, the path segment is simply empty.
                string sUnsubscribeLink = string.Format("{0}/{1}/?ContactId={2}&NotificationId={3}", sHomeUrl, sPageAliasUnsubscribe, contact.Id, cn.Id);
                // If the listings are mote than 10 for the criteria passed show only 10 and add a sample link to see more listings on the website
                if ((i == 10 && countTotalListings > 10) || (j == 10 && countTotalPriceReductions > 10))
                    repeaterContentBuilded += "\r\n<p>Please note that there were more than 10 new/modified listings, all of which are available to you by visiting <a href='" + sHomeUrl + "'>" + contactSite.Name + "</a> and clicking on the Saved Searches section of your Account.</p>";

                // The unsubscribe paragraph is always appended, after the optional "more than 10"
                // note.
                repeaterContentBuilded += "\r\n<p>To cancel future mailing of listings matching this search criteria <a href='" + sUnsubscribeLink + "'>click here to unsubscribe.</a></p>";

                // True whenever any list above had listings, because each loop increments its
                // counter before anything in it can fail, and a failure inside a loop returns
                // early.
                if (i > 0 || j > 0 || k > 0)
                {
                    try
                    {
                        // The site's Culture setting must name a valid culture; an unknown name
                        // throws and is reported under "Send Email".
                        CultureInfo ci = CultureInfo.GetCultureInfo(Setting.SiteSettings(siteId).Key("Culture"));
                        string sApplicationTheme = Setting.SiteSettings(siteId).Key("ApplicationTheme");
                        // Two stylesheet locations are tried: the theme folder first, then a
                        // site-level css folder when the first download comes back empty.
                        string sEmailPageTemplate = sHomeUrl + "/App_Themes/" + sApplicationTheme + "/css/NotificationEmail.css";
                        string sEmailPageTemplateWithHTMLOnly = string.Format("{0}/css/NotificationEmail.css", sHomeUrl);
                        string subject = string.Empty;
                        string emailTo = Setting.SiteSettings(siteId).Key("SendEmailTo");
                        string sDefaultEmail = string.Format("{0}/Default.aspx?SiteId={1}&PageId={2}", sHomeUrl, contact.SiteId, emailTemplatePage);
                        // The message body is placed into the site's Email page. EmailMainHtml
                        // signals failure with the "BASE_URL_ERROR" string, which is checked
                        // below.
                        string emailTemplateBuilded = NotificationEmailUtilities.EmailMainHtml(sDefaultEmail, sHomeUrl, string.Empty, repeaterContentBuilded);

                        string strPageContent = string.Empty;
                        try
                        {
                            // The stylesheet is fetched over HTTP and decoded as ASCII, so
                            // non-ASCII characters in the CSS become '?'. Download errors are
                            // swallowed and the email goes out without the extra styles.
                            WebClient http = new WebClient();
                            http.Headers.Add("User-Agent", "elreRel-EmailMainHtml");
                            Byte[] pageHtml = http.DownloadData(sEmailPageTemplate);
                            strPageContent = Encoding.ASCII.GetString(pageHtml);
                            if (string.IsNullOrEmpty(strPageContent))
                            {
                                pageHtml = http.DownloadData(sEmailPageTemplateWithHTMLOnly);
                                strPageContent = Encoding.ASCII.GetString(pageHtml);
                            }
                        }
                        catch (Exception)
                        {
                            //Site could not be retrieved.
                        }
                        finally
                        {
                            // Runs in finally so any CSS already downloaded is inlined before
                            // </style>. If the template has no </style>, the replace changes
                            // nothing.
                            if (!string.IsNullOrEmpty(strPageContent))
                            {
                                emailTemplateBuilded = emailTemplateBuilded.Replace("</style>", "\r\n" + strPageContent + "\r\n</style>");
                            }
                        }

                        string agentEmailBCC = string.Empty;
                        // emailTo here is the From address given to SendNotificationEmail. It
                        // starts as the site's SendEmailTo setting and is replaced by the agent's
                        // email when the agent has one.
                        Member m = contact.MemberSite?.Member;
                        ContactablePerson cp = m?.ContactablePersonForSite(siteId);
                        if (m != null && cp != null)
                        {
                            if (cp.PersonEmails.Count > 0)
                            {
                                // Preference order: a business email marked ShowOnline, then any
                                // email marked ShowOnline. Emails not shown online are never used.
                                Email memEmail = cp.PersonEmails.Where(pe => pe.Email.EmailType == EmailType.Business && pe.Email.ShowOnline == true).Select(pe => pe.Email).FirstOrDefault();
                                if (memEmail == null)
                                {
                                    memEmail = cp.PersonEmails.Where(pe => pe.Email.ShowOnline == true).Select(pe => pe.Email).FirstOrDefault();
                                }
                                if (memEmail != null)
                                {
                                    emailTo = memEmail.EmailAddres;
                                    if (contact.SiteId != null)
                                    {
                                        // The agent is copied (BCC) only when the agent's address
                                        // was chosen as sender and the site enables
                                        // NotificationSendBCCToAgent.
                                        bool sendBccToAgent = NotificationSendBCCToAgent(siteId);
                                        if (sendBccToAgent)
                                        {
                                            agentEmailBCC = memEmail.EmailAddres;
                                        }
                                    }
                                }
                            }
                        }

                        // Checked only after the CSS and sender work, so a failed template fetch
                        // still cost those calls, but the email is not sent.
                        if (emailTemplateBuilded.Equals("BASE_URL_ERROR"))
                        {
                            AddNotificationErrorToSummary(nsList, cn, "Could not retrieve Email HTML Body for website: " + contactSite.Name);
                            return;
                        }

                        // A link to SearchResults.css from the site is injected right after
                        // </title>, in addition to the inlined NotificationEmail.css.
                        emailTemplateBuilded = emailTemplateBuilded.Replace("</title>", "</title><link href='" + sHomeUrl + "/administration/css/SearchResults.css' rel='stylesheet' type='text/css' />");

                        subject = contactSite.Name + " - "
                            + NotificationsResourceManager.GetMessagesString("Requested Notification", contactSite.Id);

                        if (contactActivity != null)
                        {
                            // The activity keeps a serialised copy of the subject, the full HTML
                            // and the listings fragment, keyed by localised labels, so the sent
                            // content can be viewed later from the contact's history.
                            SerializableEmail<string, string> se = new SerializableEmail<string, string>
                            {
                                {NotificationsResourceManager.GetMessagesString("Subject", contactSite.Id), subject},
                                {NotificationsResourceManager.GetMessagesString("Message", contactSite.Id), emailTemplateBuilded},
                                {NotificationsResourceManager.GetMessagesString("Properties", contactSite.Id), repeaterContentBuilded}
                            };

                            contactActivity.OtherDetails = se.XmlToString();
                            contactActivity.SaveOrUpdate();
                        }

                        string contactEmailTo = contact.ContactEmail.Email.EmailAddres;

                        // The contact's address is the recipient and the agent BCC is optional;
                        // SendNotificationEmail can still override all of them from app settings.
                        SendNotificationEmail(emailTo, contactEmailTo, subject, emailTemplateBuilded, ci, contact, agentEmailBCC);

                        // LastSent becomes today, which makes the Daily, Weekly and Monthly checks
                        // in CheckCurrentNotification skip this notification for the rest of the
                        // day.
                        cn.LastSent = DateTime.Today.Date;
                        cn.Save();
                        // Manual sends reach here without SendAll(), so the list is created on
                        // demand. Once created, later errors in the same process are recorded in
                        // it too.
                        if (nsList == null)
                            nsList = new List<NotificationSummary>();
                        nsList.Add(new NotificationSummary()
                        {
                            ContactId = contact.Id.ToString(),
                            ContactEmail = contact.ContactEmail.Email.EmailAddres,
                            DateSent = DateTime.Today,
                            ListingsSent = i + j + k,
                            NotificationCode = cn.Id.ToString(),
                            NotificationFrequency = cn.Frequency,
                            WebsiteName = contactSite.Name
                        });

                        // SMS Message
                        string sendText = Setting.SiteSettings(siteId).Key("EnableTextNotification");
                        // Text messages go out only when the site enables them ("true", any
                        // casing) and the notification asks for them.
                        if ("true".Equals(sendText, StringComparison.InvariantCultureIgnoreCase) && cn.SendText)
                        {
                            // The first of the contact's addresses typed as SMS with a non-null
                            // address; with none, no text is sent.
                            PersonEmail pe = contact.ContactEmails?.Where(l => l.Email.EmailType == EmailType.SMS && l.Email.EmailAddres != null)
                                .FirstOrDefault();
                            if (pe != null)
                            {
                                string msg = string.Empty;
                                string telTo = pe.Email.EmailAddres;
                                // The address is split at the first "@" into number and domain.
                                // Punctuation, spaces, soft hyphens and the letters x and C are
                                // stripped from the number part, and the domain is reattached, so
                                // the text is sent as an email to the cleaned address.
                                string telMain = telTo.Substring(telTo.IndexOf("@"));
                                string telNumber = telTo.Replace(telMain, "");

                                telNumber = telNumber.Replace("(", "").Replace(")", "").Replace("{", "").Replace("}", "").Replace("-", "").Replace(".", "").Replace("x", "")
                                    .Replace("_", "").Replace("\u00AD", "").Replace("C", "").Replace(":", "").Replace("\"", "").Replace(" ", "").Trim();
                                string telParam = telNumber + telMain;
                                // LastSent was set to today just above, so the DateSent parameter
                                // is always present. In a custom format, "/" is replaced by the
                                // current culture's date separator.
                                string strEmailLink = string.Format("{0}/{1}?ContactNotificationId={2}{3}",
                                                sHomeUrl,
                                                Page.GetPageByType(contactSite.Id, PageType.SavedSearches).PageAlias,
                                                cn.Id, cn.LastSent == null ? "" : string.Format("&DateSent={0}", cn.LastSent.Value.ToString("MM/dd/yyyy"))
                                                );
                                if (!string.IsNullOrEmpty(strEmailLink))
                                {
                                    try
                                    {
                                        // The Google URL shortener API key comes from the GooglKey
                                        // app setting; a missing key throws a
                                        // NullReferenceException, which is not a
                                        // GoogleApiException and so falls to the outer "Send
                                        // Email" catch.
                                        var initializer = new Google.Apis.Services.BaseClientService.Initializer()
                                        {
                                            ApiKey = System.Configuration.ConfigurationManager.AppSettings["GooglKey"].ToString(),
                                        };

                                        var service = new UrlshortenerService(initializer);
                                        var url = new Google.Apis.Urlshortener.v1.Data.Url { LongUrl = strEmailLink };

                                        // Only the shortened id is put in the message. If the
                                        // service returns no id, the listings link is left out.
                                        url = service.Url.Insert(url).Execute();
                                        if (!string.IsNullOrEmpty(url.Id))
                                            msg += "Hello " + contact.Person.FullName + ", view new listings that match your criteria:<br/>" + url.Id;
                                    }
                                    catch (GoogleApiException ex)
                                    {
                                        string error = ex.ToString();
                                        error = error.Replace(Environment.NewLine, Environment.NewLine + "<br/>");
                                        error = error.Replace("  ", " &nbsp;");
                                        // A shortener failure empties msg, which drops any text
                                        // added before this point.
                                        msg = string.Empty;
                                    }
                                }

                                // The unsubscribe target is the TemplateHostPage when it exists,
                                // otherwise the SavedSearchSearch page. Without either, no
                                // unsubscribe link is added.
                                Page pageToSend = Page.GetPageByType(contactSite.Id, PageType.TemplateHostPage) != null
                                    ? Page.GetPageByType(contactSite.Id, PageType.TemplateHostPage)
                                    : Page.GetPageByType(contactSite.Id, PageType.SavedSearchSearch);
                                string pageAlias = string.Empty;
                                if (pageToSend != null)
                                    pageAlias = pageToSend.PageAlias;
                                if (!string.IsNullOrEmpty(pageAlias))
                                {
                                    try
                                    {
                                        var initializer = new Google.Apis.Services.BaseClientService.Initializer()
                                        {
                                            ApiKey = System.Configuration.ConfigurationManager.AppSettings["GooglKey"].ToString(),
                                        };

                                        var service = new UrlshortenerService(initializer);

                                        // Carries the same ContactId and NotificationId parameters
                                        // as the email's unsubscribe link.
                                        string strPageToSend = sHomeUrl + "/" + pageAlias + "?ContactId=" + contact.Id.ToString() + "&NotificationId=" + cn.Id.ToString();

                                        var url = new Google.Apis.Urlshortener.v1.Data.Url { LongUrl = strPageToSend };

                                        url = service.Url.Insert(url).Execute();
                                        if (!string.IsNullOrEmpty(url.Id))
                                            msg += "<br/>Unsubscribe: <br/>" + url.Id;
                                    }
                                    catch (GoogleApiException ex)
                                    {
                                        string error = ex.ToString();
                                        error = error.Replace(Environment.NewLine, Environment.NewLine + "<br/>");
                                        error = error.Replace("  ", " &nbsp;");
                                        msg = string.Empty;
                                    }
                                }
                                // A text is sent only when at least one shortened link made it
                                // into msg; its subject is empty and it goes from the same sender
                                // as the email.
                                msg = msg.Trim();
                                if (!string.IsNullOrEmpty(msg) && !string.IsNullOrEmpty(telParam))
                                {
                                    SendNotificationEmail(emailTo, telParam, string.Empty, msg, ci, contact);
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AddNotificationErrorToSummary(nsList, cn, string.Format("Send Email: {0} \r\n {1}", ex.ToString(), ex.InnerException));
                        return;
                    }
                }
                else
                {
                    try
                    {
                        if (!IsAutomated && contactActivity != null)
                            ContactActivity.Delete(contactActivity.Id);
                    }
                    catch (Exception ex)
                    {
                        AddNotificationErrorToSummary(nsList, cn, "Delete Activity: " + ex.ToString());
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions that escape the inner handlers are only written to the console and
                // never added to nsList.
                Console.WriteLine(ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds and sends a "your notification has expired" email with a friendly description of
        /// the criteria, a resubscribe link and a link to all matching listings. It uses
        /// contactSite.HomeUrl as it stands, with no alias fallback and no trailing-slash trimming.
        /// </summary>
        private static void SendResubscribeEmail(ContactNotification cn, Contact contact)
        {
            if (contact.SiteId == null)
                return;

            int siteId;
            siteId = Convert.ToInt32(contact.SiteId);

            Site contactSite = Site.GetSiteById(siteId);

            if (contact.ContactEmail == null || contact.ContactEmail.Email == null || string.IsNullOrEmpty(contact.ContactEmail.Email.EmailAddres))
            {
                AddNotificationErrorToSummary(nsList, cn, "Invalid Contact! No Email address");
                return;
            }

            GetCMSConnectionString();
            GetCriteriaStructDictionaryLocation();

            GetMailServer();
            GetMailPort();

            // Unlike SendNotification, an empty HomeUrl here is final; site aliases are not
            // consulted.
            if (string.IsNullOrEmpty(contactSite.HomeUrl))
            {
                AddNotificationErrorToSummary(nsList, cn, string.Format("No Home Url defined for website: {0}", contactSite.Name));
                return;
            }

            if (contact.SiteId == null)
            {
                return;
            }

            int emailTemplatePage = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.Email) != null ? ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.Email).Id : 0;
            if (emailTemplatePage == 0)
            {
                AddNotificationErrorToSummary(nsList, cn, string.Format("No Email Template defined for website: {0}", contactSite.Name));
                return;
            }

            string emailTemplate = string.Empty;
            string sCriteria = string.Empty;
            string sBasicCriteria = string.Empty;
            List<OrderByStruct> orderByListApply = new List<OrderByStruct>();
            try
            {
                // Same criteria building as SendNotification, except the site default is always
                // wrapped with the saved criteria: an empty saved criteria X gives "(AndY)".
                emailTemplate = ralmeVio.CMS.Data.Entities.SearchExpression.GetSearchExpressionById(int.Parse(Setting.SiteSettings(siteId).Key("DefaultCriteria").ToString())).Expression;
                sCriteria = Criteria.DecodeCriteriaToExpression(cn.ContactSavedSearch.SearchCriteria).Replace("%20", " ");

                if (!string.IsNullOrEmpty(emailTemplate))
                {
                    sCriteria = string.Format("({0}And{1})", sCriteria, emailTemplate);
                }

                sBasicCriteria = sCriteria;

                // in case a contact selects websites that allow to send emails with no photos, this MUST be corrected.
                sCriteria = string.Format("({0}And(WithPhotos@Equal@True))", sCriteria);

                orderByListApply = new List<OrderByStruct>();
                orderByListApply.Add(new OrderByStruct("ListingDatesListDateTime", OrderDirection.Descending));
            }
            catch (Exception ex)
            {
                AddNotificationErrorToSummary(nsList, cn, string.Format("Create Criteria: {0}", ex.Message));
                return;
            }


            // Counted on the basic criteria, without the photo requirement, for the "see all N
            // listings" sentence.
            int countTotalListings = Listing.CountListingByCriteria(null, sBasicCriteria, siteId);

            string repeaterEmailContent = string.Empty;

            // The BuyersSavedSearches page link is preferred, falling back to MySearches; both are
            // made SEO-friendly before use.
            string sResubscribeLink = RewriteUrlHelper.BuyersMySearches(PageType.BuyersSavedSearches);
            if (string.IsNullOrEmpty(sResubscribeLink))
                sResubscribeLink = RewriteUrlHelper.MySearches();
            sResubscribeLink = RewriterUrlUtil.ToSeoUrl(sResubscribeLink);

            string sSearchCriteria = string.Empty;
            string sVisitLink = string.Empty;
            // PageId and SiteId pairs are dropped so the visit link carries only search fields;
            // each kept pair gets a trailing "&".
            foreach (string sCriteriaOnly in cn.ContactSavedSearch.SearchCriteria.Split('&'))
            {
                if (sCriteriaOnly.IndexOf("PageId") == -1 && sCriteriaOnly.IndexOf("SiteId") == -1)
                    sSearchCriteria += string.Format("{0}&", sCriteriaOnly);
            }

            try
            {
                sVisitLink = RewriterUrlUtil.ToSeoUrl(string.Format("{0}/PROPERTIES/?{1}", contactSite.HomeUrl, sSearchCriteria));
                repeaterEmailContent += string.Format("\r\n<br /><br />Hello {0},", cn.ContactSavedSearch.Contact.Person.FullName);
                repeaterEmailContent += "\r\n<br /><br />We would like to let you know that your notification has expired. <br /><br />Your notification was using the following search criteria:";

                // The one-argument call binds to the one-parameter getFriendlyExpression, because
                // C# prefers a candidate that needs no omitted optional arguments.
                if (!string.IsNullOrEmpty(cn.ContactSavedSearch.SearchCriteria))
                    repeaterEmailContent += string.Format("\r\n<br /><br />{0}", getFriendlyExpression(Criteria.DecodeCriteriaToExpression(cn.ContactSavedSearch.SearchCriteria).Replace("%20", " ")));
                else
                    repeaterEmailContent += "\r\n<br /><b>Search All Listings</b>";

                repeaterEmailContent += string.Format("\r\n<br /><a href='{0}'>Click Here to Resubscribe to Your Notification.</a>", sResubscribeLink);
                repeaterEmailContent += "\r\n<br />Your login information is :";
                repeaterEmailContent += string.Format("\r\n<br /><b>Username:&nbsp;</b>{0}", cn.ContactSavedSearch.Contact.ContactUsername);
                repeaterEmailContent += string.Format("\r\n<br /><b>Password:&nbsp;</b>{0}", cn.ContactSavedSearch.Contact.ContactPassword);
                repeaterEmailContent += "\r\n<br />";
                repeaterEmailContent += string.Format("\r\n<br /><a href='{0}'>Click here to visit {1}</a> and see all the {2} listings that match your search criteria. ", sVisitLink, contactSite.Name, countTotalListings);
                repeaterEmailContent += "\r\n<br /><br /><table width='100%' border='0' cellpadding='2' cellspacing='2' class='NotificationList'>";
            }
            catch (Exception ex)
            {
                AddNotificationErrorToSummary(nsList, cn, string.Format("Add Header to RepeaterContent: {0}", ex.ToString()));
                return;
            }

            repeaterEmailContent += "\r\n</table><br />";
            repeaterEmailContent += "\r\n<p>Sincerely, </p>";
            repeaterEmailContent += string.Format("\r\n<p>{0}</p>", contactSite.Name);
            repeaterEmailContent += "\r\n<p>&nbsp;</p>";
            repeaterEmailContent += "\r\n<p>You will not receveive any more emails regarding this notification if you choose not to resubscribe again.</p>";

            try
            {
                CultureInfo ci = CultureInfo.GetCultureInfo(Setting.SiteSettings(siteId).Key("Culture"));
                string subject = string.Empty;
                string contactEmailTo = string.Empty;

                string emailTo = Setting.SiteSettings(siteId).Key("SendEmailTo");
                string sDefaultEmail = string.Format("{0}/Default.aspx?SiteId={1}&PageId={2}", contactSite.HomeUrl, contact.SiteId, emailTemplatePage);
                // An empty string is passed for the third argument and the body is the built
                // content; the "BASE_URL_ERROR" result is checked right after.
                string emailTemplateBuilded = NotificationEmailUtilities.EmailMainHtml(sDefaultEmail, contactSite.HomeUrl, string.Empty, repeaterEmailContent);

                if (emailTemplateBuilded.Equals("BASE_URL_ERROR"))
                {
                    AddNotificationErrorToSummary(nsList, cn, string.Format("Could not retrieve Email HTML Body for website: {0}", contactSite.Name));
                    return;
                }

                emailTemplateBuilded = emailTemplateBuilded.Replace("</title>", string.Format("</title><link href='{0}/administration/css/SearchResults.css' rel='stylesheet' type='text/css' />", contactSite.HomeUrl));
                subject = string.Format("{0} - {1}", contactSite.Name
                    , NotificationsResourceManager.GetMessagesString("Requested Notification", contactSite.Id));

                contactEmailTo = contact.ContactEmail.Email.EmailAddres;

                bool sent = false;
                // LastSent is set to today after the call, and the summary row records zero
                // listings for this kind of email.
                sent = SendNotificationEmail(emailTo, contactEmailTo, subject, emailTemplateBuilded, ci, contact);
                cn.LastSent = DateTime.Today.Date;
                cn.Save();
                if (nsList == null)
                    nsList = new List<NotificationSummary>();
                nsList.Add(new NotificationSummary()
                {
                    ContactId = contact.Id.ToString(),
                    ContactEmail = contact.ContactEmail.Email.EmailAddres,
                    DateSent = DateTime.Today,
                    ListingsSent = 0,
                    NotificationCode = cn.Id.ToString(),
                    NotificationFrequency = cn.Frequency,
                    WebsiteName = contactSite.Name
                });
            }
            catch (Exception ex)
            {
                AddNotificationErrorToSummary(nsList, cn, string.Format("Send Email: {0}", ex.ToString()));
                return;
            }
        }

        /// <summary>
        /// Counts down ExpireIn by one day for every notification with a positive value. It is
        /// called once per SendAll(), so ExpireIn counts remaining automated runs rather than
        /// calendar days.
        /// </summary>
        private static void AlterExpireInPeriod()
        {
            // Expects ListAllNotifications(...).DataSource to hold a List<ContactNotification>;
            // any other type fails the cast before the loop starts.
            List<ContactNotification> cnList = (List<ContactNotification>)ContactNotification.ListAllNotifications(null, string.Empty).DataSource;
            // getting all notification only apply when not null and greater than 0
            foreach (ContactNotification cn in cnList)
            {
                try
                {
                    // Null and zero values are left alone, so the counter stops at 0 and never
                    // goes negative.
                    if (cn.ExpireIn != null && cn.ExpireIn.Value > 0)
                    {
                        cn.ExpireIn = cn.ExpireIn.Value - 1;
                        cn.Save();
                    }
                }
                catch (Exception ex)
                {
                    AddNotificationErrorToSummary(nsList, cn, string.Format("Update ExpireIn: {0}", ex.ToString()));
                    continue;
                }
            }
        }

        /// <summary>
        /// Non-empty app settings override the caller's values: a configured From replaces the
        /// sender, a configured To redirects every email, texts included, to one address, and a
        /// configured BCC replaces the agent BCC. Returns true after a successful hand-off to
        /// EmailUtilities and false when it throws.
        /// </summary>
        private static bool SendNotificationEmail(string emailFrom, string emailTo, string subject, string body, CultureInfo contactSiteCulture, Contact contact, string emailBCC = "")
        {
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailFrom"]))
                emailFrom = ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailFrom"];

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailTo"]))
                emailTo = ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailTo"];

            // The null check and the empty check both apply, so an empty BCC setting leaves the
            // caller's BCC in place.
            if (ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailBCC"] != null)
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailBCC"]))
                    emailBCC = ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailBCC"];
            }

            // The third argument is always empty. Exceptions are swallowed and only the false
            // return tells the caller.
            try
            {
                EmailUtilities.SendEmail(emailFrom, emailTo, string.Empty, emailBCC, subject, body);
                return true;
            }
            catch (Exception ex)
            {
                string resultError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Plain new-listing row: no forced price strike-through, and the address follows the
        /// site's settings.
        /// </summary>
        private static string CreateRepeaterItem(Site contactSite, Listing l, ContactNotification cn, string detailsUrl, string homeUrl)
        {
            return CreateRepeaterItem(contactSite, l, cn, null, detailsUrl, false, false, homeUrl);
        }

        /// <summary>
        /// Forces the struck-through old price even when the old price is not higher than the
        /// current one.
        /// </summary>
        private static string CreateRepeaterItemPriceReduction(Site contactSite, Listing l, ContactNotification cn, string detailsUrl, string homeUrl)
        {
            return CreateRepeaterItem(contactSite, l, cn, null, detailsUrl, true, false, homeUrl);
        }

        /// <summary>
        /// Forces the full street address whenever the listing has one, whatever the address
        /// settings say.
        /// </summary>
        private static string CreateRepeaterItemOpenHouses(Site contactSite, Listing l, ContactNotification cn, string detailsUrl, string homeUrl)
        {
            return CreateRepeaterItem(contactSite, l, cn, null, detailsUrl, false, true, homeUrl);
        }

        /// <summary>
        /// Renders one listing as an HTML table row. A fixed template with {PLACEHOLDER} tokens is
        /// filled from listing data, site settings and resource strings, and the token order
        /// matters because some replacements insert new tokens.
        /// </summary>
        public static string CreateRepeaterItem(Site contactSite, Listing l, ContactNotification cn, Contact contact, string detailsUrl, bool isPriceReduction, bool isOpenHouse, string homeUrl = null)
        {
            // Callers that omit homeUrl get the site's HomeUrl as stored, which may still end in a
            // slash.
            homeUrl = homeUrl ?? contactSite.HomeUrl;
            bool showAddress = false;
            bool myAccountAutoLogin = "On".Equals(Setting.SiteSettings(contactSite.Id).Key("MyAccountAutoLogin"));

            // The saved search's contact wins; the contact argument is used only when no
            // saved-search contact is available (cn or its search null, or ContactId 0).
            int? savedSearchContactId = cn?.ContactSavedSearch?.ContactId;
            int contactId = savedSearchContactId.HasValue ? savedSearchContactId.Value : 0;
            if (contactId == 0 && contact != null)
                contactId = contact.Id;
            // With auto-login on, every link in the row (photo, button and listing number) points
            // to the encrypted sign-in URL instead of the plain details page.
            detailsUrl = myAccountAutoLogin ? AutoLoginUrl(contactSite.Id, contactId, homeUrl, detailsUrl) : detailsUrl;

            // Full addresses need ShowAddressForListings "on". If ShowAddressForBRSListings is set
            // to anything but "on", each listing must also pass the AdminEditListings rule; if
            // that setting is null, the first setting alone decides.
            string showAddressForListings = Setting.SiteSettings(contactSite.Id).Key("ShowAddressForListings");
            string showAddressForBRSListings = Setting.SiteSettings(contactSite.Id).Key("ShowAddressForBRSListings");
            if (showAddressForListings != null && showAddressForListings.ToLower().Equals("on"))
            {
                showAddress = true;
                if (showAddressForBRSListings != null && !showAddressForBRSListings.ToLower().Equals("on"))
                {
                    bool listingAllowed = ListingExtenssions.EvaluateListing(Setting.SiteSettings(contactSite.Id).Key("AdminEditListings"), l, typeof(Listing), true, contactSite.Id);
                    if (!listingAllowed)
                        showAddress = false;
                }
            }

            // Both lookups hit the RETS database once per row and return an empty string on any
            // error.
            string sHomePhotoUrl = DefaultMediaImage(l.Id);
            string sListingDescription = ListingDescription(l.Id, "en-US", contactSite.Id);

            // For 3 beds and 2 baths the title reads: the localised "With" text, 3, the Beds
            // label, a comma, 2, the Baths label; the lot size and the localised property type
            // name follow.
            string sListingMainTitle = string.Format("{0} {1} {2}, {3} {4}",
                NotificationsResourceManager.GetString("Listing", "With", null), l.Property.TotalBeds,
                NotificationsResourceManager.GetListingString("Beds"),
                l.Property.TotalBaths, NotificationsResourceManager.GetListingString("Baths"));
            if (l.Property.Lot.LotSizeAcres.HasValue)
                sListingMainTitle += string.Format(", {0} {1}", l.Property.Lot.LotSizeAcres.Value, NotificationsResourceManager.GetListingString("Sqft"));
            sListingMainTitle += " " + NotificationsResourceManager.GetListingString(l.Property.PropertyType.Name);

            // Template tokens: {DETAILSPAGELINK} appears three times and {LISTINGPHOTO},
            // {ADDRESS}, {PRICEREDUCTION}, {LISTINGPRICE}, {PROPERTYSUBTYPENAME}, {ITEMTITLE},
            // {VIEWDETAILSTEXT}, {OPENHOUSE_DETAILS}, {MLNUM_TEXT}, {LISTINGNAME} and
            // {LISTINGDESCRIPTION} once each.
            string itemContent = "<tr>"
                + "\r\n                                <td>"
                + "\r\n                                    <table style='background-color: #eaeaea; padding: 5px; border: 1px solid lightgray; width: 100%;'>"
                + "\r\n                                        <tr>"
                + "\r\n                                            <td style='width: 100px; vertical-align:top'>"
                + "\r\n                                                <a target='_blank' href='{DETAILSPAGELINK}'>{LISTINGPHOTO}</a>"
                + "\r\n                                            </td>"
                + "\r\n                                            <td style='vertical-align: top;'>"
                + "\r\n                                                <table width='100%' border='0' cellpadding='0' cellspacing='0'>"
                + "\r\n                                                    <tr>"
                + "\r\n                                                        <td align='left'><h3 style='font-size: 16px; color: #000000; margin: 0px; padding: 0px; line-height: 20px; height:auto'>{ADDRESS}</h3></td>"
                + "\r\n                                                    </tr>"
                + "\r\n                                                    <tr>"
                + "\r\n                                                        <td align='left'>{PRICEREDUCTION}<h3 style='font-size: 16px; color: #000000; margin: 0px; padding: 0px; line-height: 20px'>{LISTINGPRICE}</h3></td>"
                + "\r\n                                                    </tr>"
                + "\r\n                                                    <tr>"
                + "\r\n                                                        <td align='left'><h4 style='font-size: 13px; color: #000000; margin: 0px; padding: 0px; height: 20px; line-height: 20px; height:auto'>{PROPERTYSUBTYPENAME} {ITEMTITLE}</h4></td>"
                + "\r\n                                                    </tr>"
                + "\r\n                                                    <tr>"
                + "\r\n                                                        <td><h4 style='margin: 0px; padding: 0px; height:auto'><a target='_blank' style='color: #fff; background-color: #8b8c96; padding: 5px; text-transform: uppercase; font-size: 14px; font-weight: 500; line-height: 16px; border-radius: 4px; text-decoration: none; margin: 10px 0 0 0; display: inline-block' href='{DETAILSPAGELINK}'>{VIEWDETAILSTEXT}</a></h4></td>"
                + "\r\n                                                    </tr>"
                + "\r\n                                                </table>"
                + "\r\n                                            </td>"
                + "\r\n                                        </tr>"
                + "\r\n                                        <tr>"
                + "\r\n                                            <td colspan='2'>"
                + "\r\n                                               {OPENHOUSE_DETAILS}"
                + "\r\n                                                <p>"
                + "\r\n                                                    <a target='_blank' href='{DETAILSPAGELINK}'>{MLNUM_TEXT} : {LISTINGNAME}</a>"
                + "\r\n                                                    {LISTINGDESCRIPTION}"
                + "\r\n                                                </p>"
                + "\r\n                                            </td>"
                + "\r\n                                        </tr> "
                + "\r\n                                    </table>"
                + "\r\n                                </td>"
                + "\r\n                            </tr>";

            string photoNotAvailable = "<img src='http://files.listings-site.example/GetResizedImage.ashx?Width=120&Url={PICTURENOTAVAILABLE}' />";
            string listingPhoto = "<img style='width:auto; max-width:135px' src='http://files.listings-site.example/Media/Image/{DEFAULTLISTINGMEDIAURL}&width=135'/>";
            // {LISTINGPHOTO} must be filled first, because the inserted markup brings in
            // {PICTURENOTAVAILABLE} or {DEFAULTLISTINGMEDIAURL}, which are filled further down.
            if (string.IsNullOrEmpty(sHomePhotoUrl))
            {
                NotificationsExtensions.ReplaceOnTarget("{LISTINGPHOTO}", ref itemContent, photoNotAvailable);
            }
            else
            {
                // The width parameter is joined with "?" when the image path has no query string
                // yet, and with "&" when it already has one.
                if (!sHomePhotoUrl.Contains("?"))
                    listingPhoto = "<img style='width:auto; max-width:135px' src='http://files.listings-site.example/Media/Image/{DEFAULTLISTINGMEDIAURL}?width=135'/>";
                NotificationsExtensions.ReplaceOnTarget("{LISTINGPHOTO}", ref itemContent, listingPhoto);
            }

            // Every token is filled with plain string values; listing text is inserted as is,
            // without HTML encoding.
            NotificationsExtensions.ReplaceOnTarget("{LISTINGNAME}", ref itemContent, PrivateListingName(l.ListingName.ToString()));
            NotificationsExtensions.ReplaceOnTarget("{MLNUM_TEXT}", ref itemContent, syriVoResourceManager.GetString("Listing", "MLNum"));
            NotificationsExtensions.ReplaceOnTarget("{DETAILSPAGELINK}", ref itemContent, detailsUrl);
            NotificationsExtensions.ReplaceOnTarget("{DEFAULTLISTINGMEDIAURL}", ref itemContent, sHomePhotoUrl);
            NotificationsExtensions.ReplaceOnTarget("{LISTINGDESCRIPTION}", ref itemContent, sListingDescription);
            NotificationsExtensions.ReplaceOnTarget("{LISTINGPRICE}", ref itemContent, Utils.FormatListingPrice(l.ListingPricingListPrice));
            NotificationsExtensions.ReplaceOnTarget("{BRSRLTR}", ref itemContent, l.BrsRltr);
            NotificationsExtensions.ReplaceOnTarget("{VIEWDETAILSTEXT}", ref itemContent, NotificationsResourceManager.GetString("Listing", "View_details", null));
            NotificationsExtensions.ReplaceOnTarget("{PICTURENOTAVAILABLE}", ref itemContent, homeUrl + "/App_Themes/" + contactSite.Name + "/images/photo_not_available_240x180.jpg");
            NotificationsExtensions.ReplaceOnTarget("{ITEMTITLE}", ref itemContent, sListingMainTitle);

            // A strike-through old price appears when forced or when both prices exist and the
            // current one is lower; for example, 300000 after 320000 shows the 320000 struck
            // through.
            if (isPriceReduction || (l.ListingPricingListPrice.HasValue && l.ListingPricingOldListPrice.HasValue && l.ListingPricingListPrice.Value < l.ListingPricingOldListPrice.Value))
                NotificationsExtensions.ReplaceOnTarget("{PRICEREDUCTION}", ref itemContent, "<span style='color:#999; text-decoration:line-through;'>" + Utils.FormatListingPrice(l.ListingPricingOldListPrice) + "</span> ");
            else
                NotificationsExtensions.ReplaceOnTarget("{PRICEREDUCTION}", ref itemContent, string.Empty);

            string openHouseDetails = string.Empty;
            // Only open-house events starting after now are listed. One-day events show a single
            // date and longer ones show a start-end range.
            foreach (ListingEvent le in l.ListingEvents.Where(av => av.Event.Type == EventType.OpenHouses))
            {
                if (le.Event.StartDate.HasValue && le.Event.StartDate.Value > DateTime.Now)
                {
                    if (le.Event.StartDate.Value != le.Event.EndDate.Value)
                        openHouseDetails += string.Format("<tr><td align='left' style='color:red;'>Open House:</td><td align='left'>Date: {0: MM/dd/yyyy} - {1: MM/dd/yyyy} Time: {2}</td></tr>", le.Event.StartDate, le.Event.EndDate, le.Event.Time);
                    else
                        openHouseDetails += string.Format("<tr><td align='left' style='color:red;'>Open House:</td><td align='left'>Date: {0: MM/dd/yyyy} Time: {1}</td></tr>", le.Event.StartDate, le.Event.Time);
                }
            }
            if (!string.IsNullOrEmpty(openHouseDetails))
                NotificationsExtensions.ReplaceOnTarget("{OPENHOUSE_DETAILS}", ref itemContent, "<table style='width: 100%;'>" + openHouseDetails + "</table>");
            else
                NotificationsExtensions.ReplaceOnTarget("{OPENHOUSE_DETAILS}", ref itemContent, string.Empty);

            // The sub-type name is localised under PropertyStyle; without a sub-type the token is
            // simply removed.
            if (l.Property.PropertySubType != null)
                NotificationsExtensions.ReplaceOnTarget("{PROPERTYSUBTYPENAME}", ref itemContent, NotificationsResourceManager.GetString("PropertyStyle", l.Property.PropertySubType.Name, null));
            else
                NotificationsExtensions.ReplaceOnTarget("{PROPERTYSUBTYPENAME}", ref itemContent, string.Empty);

            // The full address is joined from street number, prefix, name, suffix, city, state and
            // zip, and one pass of double-space collapsing tidies empty parts. Otherwise only
            // "State - City" is shown.
            if (l.Property.Address != null)
            {
                if (isOpenHouse || showAddress)
                    NotificationsExtensions.ReplaceOnTarget("{ADDRESS}", ref itemContent, (l.Property.Address.StreetNumber
                                + " " + l.Property.Address.StreetDirPrefix
                                + " " + l.Property.Address.StreetName
                                + " " + l.Property.Address.StreetDirSuffix
                                + ", " + l.Property.Address.City
                                + ", " + l.Property.Address.StateOrProvince
                                + ", " + l.Property.Address.Zip
                            ).Replace("  ", " "));
                else
                    NotificationsExtensions.ReplaceOnTarget("{ADDRESS}", ref itemContent, l.Property.Address.StateOrProvince + " - " + l.Property.Address.City);
            }
            else
                NotificationsExtensions.ReplaceOnTarget("{ADDRESS}", ref itemContent, string.Empty);

            return itemContent;
        }

        /// <summary>
        /// Asks the RETS database function dbo.DefaultListingMediaImage for the listing's default
        /// image path. An empty string means no image, which CreateRepeaterItem turns into the
        /// "photo not available" image.
        /// </summary>
        private static string DefaultMediaImage(int listingId)
        {
            var retVal = String.Empty;

            // Each call opens its own connection, closed in finally even when the query throws or
            // the return inside try runs.
            SqlConnection con = new SqlConnection(RETSConnectionString.Trim().ToString());

            try
            {
                con.Open();

                using (SqlCommand com = new SqlCommand())
                {
                    com.Connection = con;
                    com.CommandType = CommandType.Text;
                    // The listing id is an int, so the formatted SQL holds only digits.
                    com.CommandText = string.Format("select dbo.DefaultListingMediaImage({0}) as repeaterContent", listingId);
                    com.CommandTimeout = 600;
                    // A DBNull result turns into an empty string through ToString; a null result
                    // throws, the catch logs it, and the empty default is returned.
                    return com.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                con.Close();
                con.Dispose();
            }

            return retVal;
        }

        /// <summary>
        /// Reads the listing description in the given culture for the site through
        /// dbo.DefaultDescription with parameters; on any error it logs to the console and returns
        /// an empty string.
        /// </summary>
        private static string ListingDescription(int listingId, string cultureInfo, int siteId)
        {
            var retVal = String.Empty;

            SqlConnection con = new SqlConnection(RETSConnectionString.Trim().ToString());

            try
            {
                con.Open();

                using (SqlCommand com = new SqlCommand())
                {
                    com.Connection = con;
                    com.CommandType = CommandType.Text;
                    com.CommandText = "select dbo.DefaultDescription(@listingId, @cultureInfo, @siteId) as description";
                    com.Parameters.AddWithValue("@listingId", listingId);
                    com.Parameters.AddWithValue("@cultureInfo", cultureInfo ?? string.Empty);
                    com.Parameters.AddWithValue("@siteId", siteId);
                    com.CommandTimeout = 600;
                    return com.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                con.Close();
                con.Dispose();
            }

            return retVal;
        }

        /// <summary>
        /// Calls any single-argument scalar function in the dbo schema by name and returns its
        /// result as text, or an empty string on failure.
        /// </summary>
        private static string GetListingInfoFromDb(string dbFunction, int listingId)
        {
            var retVal = String.Empty;

            SqlConnection con = new SqlConnection(RETSConnectionString.Trim().ToString());

            try
            {
                con.Open();

                using (SqlCommand com = new SqlCommand())
                {
                    com.Connection = con;
                    com.CommandType = CommandType.Text;
                    // QuoteIdentifier wraps the name in brackets, so a function named F is called
                    // as dbo.[F]; embedded closing brackets are doubled.
                    com.CommandText = string.Format("select dbo.{0}(@listingId) as result", new SqlCommandBuilder().QuoteIdentifier(dbFunction));
                    com.Parameters.AddWithValue("@listingId", listingId);
                    com.CommandTimeout = 600;
                    retVal = com.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
            finally
            {
                con.Close();
                con.Dispose();
            }

            return retVal;
        }

        /// <summary>
        /// Turns a criteria expression into readable HTML text. "(A@Op@1)And(B@Op@2)" becomes rows
        /// "A@Op@1" and "B@Op@2", each split on "@" into field, operator and value. Flag fields
        /// collect into a "with" list, WithPhotos and ShowListingOnline are hidden, and other
        /// fields become "&lt;b&gt;name&lt;/b&gt; operator value," lines.
        /// </summary>
        public static string getFriendlyExpression(string expression)
        {
            if (expression == string.Empty)
                return string.Empty;
            else
            {
                string result = string.Empty;
                string with = "with ";

                string[] splitOr = new string[] { "|And|", "|Or|" };
                // ")And(" and ")Or(" become separators before every remaining parenthesis is
                // removed, so nested groups flatten into one list and the And/Or distinction is
                // lost.
                expression = expression.Replace(")And(", "|And|").Replace(")Or(", "|Or|").Replace("(", "").Replace(")", "");

                // StringSplitOptions.None keeps empty rows, which go on to the default branch with
                // only words[0].
                string[] rows = expression.Split(splitOr, StringSplitOptions.None);

                foreach (string s in rows)
                {
                    string[] words = s.Split('@');

                    string fieldFriendlyName = string.Empty;
                    string fieldFriendlyType = string.Empty;
                    string fieldFriendlyValue = string.Empty;

                    // The friendly name is looked up from the field name before the switch, so
                    // flag fields and the default branch share it.
                    fieldFriendlyName = NotificationsResourceManager.GetFriendlyExpressionString(words[0]);
                    switch (words[0])
                    {
                        case "WithMorePhotos":
                        case "WithVirtualTours":
                        case "WWCarpet":
                        case "Waterfront":
                        case "Waterview":
                        case "TennisCourt":
                        case "Patio":
                        case "Porch":
                        case "Skylight":
                        case "AlsoForRent":
                        case "BeachRights":
                        case "Dogs":
                        case "Cats":
                        case "Deck":
                        case "HandicapAccess":
                        case "IngroundSprinklers":
                        case "NewConstruction":
                        case "Animals":
                        case "IsForeclose":
                        case "IsShortsale":
                        case "Garage":
                        case "DockingRights":
                        case "AdultCommunity":
                        case "CulDeSac":
                        case "UpcomingOpenHouse":
                        case "SepHotWaterHeater":
                            // A flag whose friendly name contains "with" joins the shared "with"
                            // list with the word removed; others get their own line. Either way,
                            // continue skips the common line-building below.
                            if (fieldFriendlyName.IndexOf("with") != -1)
                                with += string.Format("{0},", fieldFriendlyName.Replace("with", "")); // replace here to remove from the list any 'with' prefix
                            else
                                result += string.Format("{0},<br />", fieldFriendlyName).Replace("  ", " ").TrimEnd();
                            continue;
                        // These fields never appear in the text; WithPhotos is added to every
                        // notification query by SendNotification.
                        case "ShowListingOnline":
                        case "WithPhotos":
                            continue;
                        // Non-flag fields: the bold name, then the localised operator, then a
                        // value formatted by field type.
                        default:
                            fieldFriendlyName = string.Format("<b>{0}</b>", fieldFriendlyName).Replace("  ", " ").TrimEnd();
                            fieldFriendlyType = string.Format("{0}", NotificationsResourceManager.GetFriendlyExpressionString(words[1]));
                            // For these fields the operator word is left out.
                            switch (words[0])
                            {
                                case "ListingPricingListPrice":
                                case "RentalPrice":
                                case "PropertyTypeName":
                                case "NewInLastDays":
                                case "AuxCity":
                                case "ListingOffice":
                                    fieldFriendlyType = string.Empty;
                                    break;
                            }
                            // Money fields hold ranges. "100000-" reads "100000-No Limit",
                            // "-200000" reads "0-200000", and "100000-200000" reads
                            // "100000-200000", each number formatted with FormatListingPrice. A
                            // value without "-" produces no text.
                            if (words[0].Equals("ListingPricingListPrice") || words[0].Equals("RentalPrice") || words[0].Equals("AdditionalTaxes") || words[0].Equals("Taxes"))
                            {
                                fieldFriendlyValue = string.Empty;
                                if (words[2].EndsWith("-"))
                                {
                                    string fieldWordWithoutRange = words[2].Replace("-", "");
                                    fieldFriendlyValue += string.Format("{0}-No Limit", Utils.FormatListingPrice(decimal.Parse(fieldWordWithoutRange)));
                                }
                                else if (words[2].StartsWith("-"))
                                {
                                    string fieldWordWithoutRange = words[2].Replace("-", "");
                                    fieldFriendlyValue += string.Format("{0}-{1}", Utils.FormatListingPrice(0), Utils.FormatListingPrice(decimal.Parse(fieldWordWithoutRange)));
                                }
                                else if (words[2].Contains("-"))
                                {
                                    string[] wordsAttr = words[2].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string fieldWordWithoutRange in wordsAttr)
                                    {
                                        fieldFriendlyValue += string.Format("{0}-", Utils.FormatListingPrice(decimal.Parse(fieldWordWithoutRange)));
                                    }
                                }
                                // Removes the dash left by the range loop and adds a space before
                                // the line is built.
                                if (fieldFriendlyValue.EndsWith("-"))
                                    fieldFriendlyValue = string.Format("{0} ", fieldFriendlyValue.Substring(0, fieldFriendlyValue.Length - 1));
                            }
                            else
                            {
                                // The default value is the value's friendly string; the switch
                                // below replaces it for the named fields.
                                fieldFriendlyValue = string.Format("{0} ", NotificationsResourceManager.GetFriendlyExpressionString(words[2]));
                                switch (words[0])
                                {
                                    case "AC":
                                        fieldFriendlyValue = string.Format("{0} ", NotificationsResourceManager.GetString("CoolingType", words[2]));
                                        break;
                                    case "Fuel":
                                        fieldFriendlyValue = string.Format("{0} ", NotificationsResourceManager.GetString("HeatingTypeFuel", words[2]));
                                        break;
                                    case "Sewer":
                                        fieldFriendlyValue = string.Format("{0} ", NotificationsResourceManager.GetString("Sewer", words[2]));
                                        break;
                                    case "Water":
                                        fieldFriendlyValue = string.Format("{0} ", NotificationsResourceManager.GetString("Water", words[2]));
                                        break;
                                    case "NewInLastDays":
                                        fieldFriendlyValue = string.Format("{0} {1}", words[2], NotificationsResourceManager.GetFriendlyExpressionString("Days"));
                                        break;
                                    case "ListedBy":
                                        // A numeric ListedBy value is treated as a member id, and
                                        // the member's full name replaces the value when the
                                        // member has a person.
                                        int listingId = 0;
                                        if (int.TryParse(words[2], out listingId))
                                        {
                                            Member mListedBy = Member.GetByMemberId(listingId);
                                            if (mListedBy.Person != null)
                                                fieldFriendlyValue = string.Format("{0} {1}", mListedBy.Person.FirstName, mListedBy.Person.LastName);
                                        }
                                        break;
                                    case "ListingOffice":
                                        string valueConverted = string.Empty;
                                        // Comma-separated office ids are each looked up and shown
                                        // by branch code, joined by ", ".
                                        string[] officesSplit = words[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (string officeV in officesSplit)
                                        {
                                            Office o = Office.GetByOfficeId(int.Parse(officeV));
                                            valueConverted += string.Format("{0}, ", o.BranchMLSCode);
                                        }
                                        fieldFriendlyValue = valueConverted;
                                        break;
                                    default:
                                        // Any other value that parses as a date is shown as a
                                        // short date in the current culture.
                                        DateTime dateTimeConvertor;
                                        if (DateTime.TryParse(fieldFriendlyValue, out dateTimeConvertor))
                                        {
                                            fieldFriendlyValue = dateTimeConvertor.Date.ToShortDateString();
                                        }
                                        break;
                                }
                            }
                            break;
                    }

                    // Builds "name operator value," with the spacing tidied: doubled spaces
                    // collapse, " :" and " ," lose their space, and every comma is followed by
                    // exactly one space.
                    string separaterComma = string.Format("{0} {1} {2},<br />", fieldFriendlyName, fieldFriendlyType, fieldFriendlyValue).Replace("  ", " ").Replace("::", ":").TrimEnd().Replace(" :", ":").Replace(" ,", ",").Replace(", ", ",").Replace(",", ", ");
                    // A line already present in the result is not added again, so repeated
                    // criteria show once.
                    if (result.IndexOf(separaterComma) == -1)
                        result += separaterComma;

                    // Fix text
                    result = result.Replace(" :", ":").Replace(" ,", ",").Replace(", ", ",").Replace(",", ", ");
                }

                // The "with" list goes last, after all the field lines.
                if (!string.IsNullOrEmpty(with))
                    result += with;

                if (!string.IsNullOrEmpty(result) && result.EndsWith(","))
                    result = result.Remove(result.LastIndexOf(","));

                return result;
            }
        }

        /// <summary>
        /// Method used to trim the criteria to get only the important information.
        /// This format will receive a list of attributes that needs to be formatted when returning the export from the 
        /// Friendly Expression function.
        /// </summary>
        /// <param name="expression">Criteria string will all values</param>
        /// <param name="formatForItem">html format to convert the criteria on each item trim content</param>
        /// <returns>Content from the filtered criteria</returns>
        public static string getFriendlyExpression(string expression, string formatForItem = "")
        {

            // Variant that groups criteria into phrases in a fixed order: property types, "in"
            // cities, "With", "Is", "Allows", "Has", then the other recognised fields. When
            // formatForItem is given, each group and each single field is wrapped through
            // string.Format with it, so the format needs a {0} slot.
            if (expression == string.Empty)
                return string.Empty;
            else
            {
                string result = string.Empty;
                string[] splitOr = new string[] { "|And|", "|Or|" };
                expression = expression.Replace(")And(", "|And|").Replace(")Or(", "|Or|").Replace("(", "").Replace(")", "");
                // RemoveEmptyEntries and Distinct drop empty and exactly repeated criteria before
                // grouping.
                string[] rows = expression
                    .Split(splitOr, StringSplitOptions.RemoveEmptyEntries)
                    .Distinct()
                    .ToArray();

                // Each prefix doubles as an "is empty" marker: a group still equal to its prefix
                // added nothing and is left out of the output.
                string oIn = "in ";
                string oHas = "Has ";
                string oWith = "With ";
                string oAllows = "Allows ";
                string oIs = "Is ";

                string oTypes = string.Empty;

                foreach (string s in rows)
                {
                    string[] words = s.Split('@');
                    string toField = words[0];
                    string howField = words[1];
                    string whatField = words[2];
                    string sField = string.Empty;

                    // Fields not named in the switch, such as prices, add nothing; only the listed
                    // flags and fields appear.
                    switch (toField)
                    {
                        case "Pool":
                        case "Garage":
                        case "Basement":
                        case "Fireplace":
                        case "CentralAir":
                        case "BeachRights":
                        case "EatInKitchen":
                        case "DockingRights":
                        case "HandicapAccess":
                        case "UpcomingOpenHouse":
                            oHas += string.Format("{0}, ", NotificationsResourceManager.GetFriendlyExpressionString(toField));
                            break;
                        case "Waterview":
                        case "Waterfront":
                        case "WithMorePhotos":
                        case "WithVirtualTours":
                            oWith += string.Format("{0}, ", NotificationsResourceManager.GetFriendlyExpressionString(toField));
                            break;
                        case "NewConstruction":
                            oIs += string.Format("{0}, ", NotificationsResourceManager.GetFriendlyExpressionString(toField));
                            break;
                        case "IsShortsale":
                            oIs += string.Format("{0}, ", NotificationsResourceManager.GetFriendlyExpressionString(toField));
                            break;
                        case "Pets":
                            oAllows += string.Format("{0}, ", NotificationsResourceManager.GetFriendlyExpressionString(toField));
                            break;
                        // These fields build their own phrase in sField and are appended to result
                        // one after another in criteria order.
                        case "IsForeclose":
                            sField = NotificationsResourceManager.GetFriendlyExpressionString(toField);
                            break;
                        case "AdultCommunity":
                            sField = string.Format("located in an {0}", NotificationsResourceManager.GetFriendlyExpressionString(toField));
                            break;
                        case "SchoolDistrict":
                            sField = string.Format("Located in {0}: {1}", NotificationsResourceManager.GetFriendlyExpressionString(toField), NotificationsResourceManager.GetFriendlyExpressionString(whatField));
                            break;
                        case "ListingLastModifiedDate":
                            sField = string.Format("{0} {1} {2}", NotificationsResourceManager.GetFriendlyExpressionString(toField), NotificationsResourceManager.GetFriendlyExpressionString(howField), DateTime.Parse(whatField).ToString("MM/dd/yyyy"));
                            break;
                        case "NewInLastDays":
                            sField = string.Format("{0} {1} Days", NotificationsResourceManager.GetFriendlyExpressionString(toField), whatField);
                            break;
                        case "PropertyTypeName":
                            oTypes += string.Format("{0} ", NotificationsResourceManager.GetFriendlyExpressionString(whatField.Trim()));
                            break;
                        case "PropertySubTypeName":
                            oTypes += string.Format("{0} ", NotificationsResourceManager.GetFriendlyExpressionString(whatField.Trim()));
                            break;
                        case "AuxCity":
                            oIn += string.Format("{0} ", NotificationsResourceManager.GetFriendlyExpressionString(whatField.Trim()));
                            break;
                    }
                    // A single-field phrase is wrapped right away; group phrases are wrapped once,
                    // after all rows are read.
                    if (!string.IsNullOrEmpty(sField))
                    {
                        if (!string.IsNullOrEmpty(formatForItem))
                            sField = string.Format(formatForItem, sField);
                        result += sField;
                    }
                }
                // The trailing ", " is trimmed and removed before wrapping. For example, "Has "
                // plus the friendly names Pool and Garage gives "Has Pool, Garage, ", which
                // becomes "Has Pool, Garage".
                if (!string.IsNullOrEmpty(formatForItem))
                {
                    if (oIn != "in ")
                        oIn = string.Format(formatForItem, oIn.TrimEnd());
                    if (oHas != "Has ")
                        oHas = string.Format(formatForItem, oHas.TrimEnd().Remove(oHas.LastIndexOf(",")));
                    if (oWith != "With ")
                        oWith = string.Format(formatForItem, oWith.TrimEnd().Remove(oWith.LastIndexOf(",")));
                    if (oAllows != "Allows ")
                        oAllows = string.Format(formatForItem, oAllows.TrimEnd().Remove(oAllows.LastIndexOf(",")));
                    if (oIs != "Is ")
                        oIs = string.Format(formatForItem, oIs.TrimEnd().Remove(oIs.LastIndexOf(",")));
                    if (oTypes != string.Empty)
                        oTypes = string.Format(formatForItem, oTypes.Trim());
                }

                // Empty groups become blank slots, and Trim removes the leading and trailing
                // spaces they leave.
                result = string.Format("{0} {1} {2} {3} {4} {5} {6}",
                    oTypes != string.Empty ? oTypes : "",
                    oIn != "in " ? oIn : "",
                    oWith != "With " ? oWith : "",
                    oIs != "Is " ? oIs : "",
                    oAllows != "Allows " ? oAllows : "",
                    oHas != "Has " ? oHas : "",
                    result).Trim();

                // Tidies spacing around colons and commas as the other overload does, then drops
                // one trailing comma.
                result = result.Replace(" :", ":").Replace(" ,", ",").Replace(", ", ",").Replace(",", ", ");
                if (!string.IsNullOrEmpty(result) && result.EndsWith(","))
                    result = result.Remove(result.LastIndexOf(","));
                return result;
            }
        }

        /// <summary>
        /// Records an error row keyed only by notification id. It does nothing when the list is
        /// null (manual runs before any list exists), when cn is null, or when the message is
        /// empty.
        /// </summary>
        private static void AddNotificationErrorToSummary(List<NotificationSummary> nsList, ContactNotification cn, string errorMessage)
        {
            if (nsList != null && cn != null && !string.IsNullOrEmpty(errorMessage))
            {
                nsList.Add(new NotificationSummary()
                {
                    NotificationCode = cn.Id.ToString(),
                    Error = errorMessage
                });
            }
        }

        /// <summary>
        /// This would send the list to the developer config email list
        /// </summary>
        /// <param name="nsList"></param>
        private static void SendNotificationSummary(List<NotificationSummary> nsList)
        {
            // From and To come only from app settings; if either is missing, an empty string is
            // passed on to EmailUtilities.
            string syriVo_NotificationsSendEmailFrom_Value = string.Empty;
            string syriVo_NotificationsSummarySendEmailTo_Value = string.Empty;

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailFrom"]))
                syriVo_NotificationsSendEmailFrom_Value = ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailFrom"];
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVoV2_NotificationsSummarySendEmailTo"]))
                syriVo_NotificationsSummarySendEmailTo_Value = ConfigurationManager.AppSettings["syriVoV2_NotificationsSummarySendEmailTo"];

            string emailSubject = "Automated Notifications - Summary";
            string emailContent = string.Empty;

            emailContent += "\r\n<br /><table border='1' cellpadding='0' cellspacing='0' style='font-family: Arial, Tahoma, Verdana, Sans-Serif; font-size: 11px;'>";
            emailContent += "\r\n <tr>";
            emailContent += "\r\n  <td>Website</td>";
            emailContent += "\r\n  <td>ContactID</td>";
            emailContent += "\r\n  <td>Contact Email</td>";
            emailContent += "\r\n  <td>NotificationId</td>";
            emailContent += "\r\n  <td>Date Sent</td>";
            emailContent += "\r\n  <td>Listings/Frequency</td>";
            emailContent += "\r\n </tr>";

            // Successful rows show site, contact, email, notification id, date and "N listings
            // Frequency"; error rows show the notification id and the message across the other
            // five columns.
            foreach (NotificationSummary ns in nsList)
            {
                emailContent += "\r\n <tr>";
                if (string.IsNullOrEmpty(ns.Error))
                {
                    emailContent += string.Format("\r\n  <td>{0}</td>", ns.WebsiteName);
                    emailContent += string.Format("\r\n  <td>{0}</td>", ns.ContactId);
                    emailContent += string.Format("\r\n  <td>{0}</td>", ns.ContactEmail);
                    emailContent += string.Format("\r\n  <td>{0}</td>", ns.NotificationCode);
                    emailContent += string.Format("\r\n  <td>{0}</td>", ns.DateSent);
                    emailContent += string.Format("\r\n  <td>{0} listings {1}</td>", ns.ListingsSent, ns.NotificationFrequency);
                }
                else
                {
                    emailContent += string.Format("\r\n  <td>Notif Code: {0}</td>", ns.NotificationCode);
                    emailContent += string.Format("\r\n  <td colspan='5'>{0}</td>", ns.Error);
                }
                emailContent += "\r\n </tr>";
            }

            emailContent += "\r\n<br /></table>";

            try
            {
                string sUseMailSender = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("UseMailSender");
                string sMailSender = ConfigurationManager.AppSettings["MailSender"];
                string sMailSenderName = ConfigurationManager.AppSettings["MailSenderName"];

                // The third and fourth arguments are always empty. Any failure, including the site
                // setting lookup above, is swallowed, so a summary that fails to send leaves no
                // trace.
                EmailUtilities.SendEmail(syriVo_NotificationsSendEmailFrom_Value, syriVo_NotificationsSummarySendEmailTo_Value, string.Empty, string.Empty, emailSubject, emailContent);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sends every scheduled campaign email returned for the current time to each contact in
        /// its campaign. It stores a sent record per contact, marks the schedule sent, deactivates
        /// campaigns with nothing left to send, and mails one summary if anything was sent.
        /// </summary>
        public static void SendCampaignEmails()
        {
            List<SentEmailSummary> sentEmailSummaries = new List<SentEmailSummary>();

            foreach (CampaignScheduledEmail cse in CampaignScheduledEmail.List(DateTime.Now))
            {
                int siteId = cse.Campaign.SiteId;
                // The site's email shell is fetched once per scheduled email, not per contact; it
                // contains the "<!--MESSAGE-->" marker that each body replaces.
                string template = GetEmailTemplate(siteId);
                SentEmailSummary ses = new SentEmailSummary();
                ses.EmailSubject = cse.Subject;
                ses.SiteName = ralmeVio.CMS.Data.Entities.Site.GetSiteById(siteId).Name;
                ses.CampaignName = cse.Campaign.Name;
                ses.ContactEmails = new List<string>();

                // Contacts come from the campaign by id. With no contacts, the schedule is still
                // marked sent, and no summary entry is added.
                List<int> contactIdList = CampaignContact.ListContactIDs(cse.CampaignId);
                foreach (int contactId in contactIdList)
                {
                    // A contact without a name is addressed by email address in the
                    // [[contact_name]] placeholder.
                    string name = Contact.GetContactFullName(contactId);
                    string email = Contact.GetContactEmail(contactId);
                    if (string.IsNullOrEmpty(name))
                        name = email;
                    string signature = cse.Campaign.EmailSignatureId != null ? cse.Campaign.EmailSignature.Body : "";
                    // Placeholders are replaced literally and are case-sensitive; the signature is
                    // empty when the campaign has no EmailSignatureId.
                    string subject = cse.Subject.Replace("[[contact_name]]", name);
                    string body = cse.Body.Replace("[[contact_name]]", name).Replace("[[signature]]", signature);
                    string message = template.Replace("<!--MESSAGE-->", body);

                    string siteSendEmailFrom = Setting.SiteSettings(siteId).Key("SendEmailTo");

                    // The result of the send is not checked, so a sent record and a summary entry
                    // are written for every contact in the loop.
                    SendNotificationEmail(siteSendEmailFrom, email, subject, message, null, null, null);

                    // The stored body is the personalised body without the site shell.
                    CampaignSentEmail cSE = new CampaignSentEmail();
                    cSE.ScheduledEmailId = cse.Id;
                    cSE.ContactId = contactId;
                    cSE.Subject = subject;
                    cSE.Body = body;
                    cSE.Save();
                    ses.ContactEmails.Add(email);
                }
                // Marked sent only after every contact has been processed, so an exception partway
                // through leaves the schedule unsent for the next run.
                cse.Sent = true;
                cse.Save();

                Campaign c = cse.Campaign;
                // The campaign is switched off once none of its scheduled emails remain unsent,
                // counting the one just marked.
                int scheduledEmailsLeft = CampaignScheduledEmail.List(c.Id).Where(scheduled => !scheduled.Sent).Count();
                if (scheduledEmailsLeft == 0)
                {
                    c.Active = false;
                    c.Save();
                }
                // Only schedules that reached at least one contact appear in the summary, and no
                // summary is sent when the list is empty.
                if (ses.ContactEmails.Count > 0)
                    sentEmailSummaries.Add(ses);
            }
            if (sentEmailSummaries.Count > 0)
                SendEmailCampaignsSummary(sentEmailSummaries);
        }

        /// <summary>
        /// Builds the Default.aspx URL of the site's Email page (PageId 0 when none exists) and
        /// asks EmailMainHtml for the shell with "&lt;!--MESSAGE--&gt;" as the placeholder for the
        /// content.
        /// </summary>
        private static string GetEmailTemplate(int siteId)
        {
            int emailTemplatePage = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.Email) != null ? ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, PageType.Email).Id : 0;
            string homeUrl = GetHomeURL(siteId);
            string sDefaultEmail = string.Format("{0}/Default.aspx?SiteId={1}&PageId={2}", homeUrl, siteId, emailTemplatePage);
            return NotificationEmailUtilities.EmailMainHtml(sDefaultEmail, homeUrl, "<!--MESSAGE-->", null);
        }

        /// <summary>
        /// Same home URL choice as SendNotification, except that the development prefix is not
        /// excluded here. One trailing slash is removed.
        /// </summary>
        private static string GetHomeURL(int siteId)
        {
            Site site = Site.GetSiteById(siteId);
            string homeUrl = site.HomeUrl;
            // The first alias not starting with one of the listed local, workstation, beta or test
            // prefixes; it is null if every alias matches one.
            if (string.IsNullOrEmpty(homeUrl))
                homeUrl = site.SiteAlias.Where(sa => !sa.Url.StartsWith("http://localhost") && !sa.Url.StartsWith("http://dev-workstation-a.example") && !sa.Url.StartsWith("http://dev-workstation-b.example") && !sa.Url.StartsWith("http://beta.listings-site.example") && !sa.Url.StartsWith("http://test.listings-site.example")).Select(sa => sa.Url).FirstOrDefault();
            if (homeUrl.EndsWith("/"))
                homeUrl = homeUrl.Remove(homeUrl.LastIndexOf("/"));
            return homeUrl;
        }

        /// <summary>
        /// Sends a plain HTML summary with one block per scheduled email: site, campaign, subject
        /// and the comma-separated recipients. From and To come from the same app settings as the
        /// notification summary.
        /// </summary>
        private static void SendEmailCampaignsSummary(List<SentEmailSummary> sentEmailSummaries)
        {
            string syriVo_NotificationsSendEmailFrom_Value = string.Empty;
            string syriVo_NotificationsSummarySendEmailTo_Value = string.Empty;

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailFrom"]))
                syriVo_NotificationsSendEmailFrom_Value = ConfigurationManager.AppSettings["syriVoV2_NotificationsSendEmailFrom"];
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["syriVoV2_NotificationsSummarySendEmailTo"]))
                syriVo_NotificationsSummarySendEmailTo_Value = ConfigurationManager.AppSettings["syriVoV2_NotificationsSummarySendEmailTo"];

            string emailSubject = "Email Campaigns - Summary";
            string emailContent = "";

            foreach (SentEmailSummary ses in sentEmailSummaries)
            {
                emailContent += "Site: " + ses.SiteName + "<br />";
                emailContent += "Campaign: " + ses.CampaignName + "<br />";
                emailContent += "Email Subject: " + ses.EmailSubject + "<br />";
                emailContent += "Sent To: " + string.Join(", ", ses.ContactEmails.ToArray());
                emailContent += "<br /><br />";
            }

            try
            {
                string sUseMailSender = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("UseMailSender");
                string sMailSender = ConfigurationManager.AppSettings["MailSender"];
                string sMailSenderName = ConfigurationManager.AppSettings["MailSenderName"];

                // As in SendNotificationSummary, failures are swallowed and the values read just
                // above are not used in the call.
                EmailUtilities.SendEmail(syriVo_NotificationsSendEmailFrom_Value, syriVo_NotificationsSummarySendEmailTo_Value, string.Empty, string.Empty, emailSubject, emailContent);
            }
            catch (Exception) { }
        }
    }

}
