/*
 * Base class for contact-form controls: derived forms supply names, phone, subject, message,
 * recipients and activity type through abstract members, and RegisterContact drives a submission.
 * RegisterContact logs the visitor, calls SaveContact, then either redirects to a configured page
 * or registers a success alert. SaveContact builds a ContactToSave, saves the contact and a
 * ContactSentEmail record, can create a buyer account, and sends an autoresponder and a
 * send-to-friend email. Most settings are ViewState properties that fall back to per-site settings
 * read through SiteExtensions.Key. The static account helpers create credentials and email them,
 * then hand the built subject and body to activity records through two thread-static fields, so
 * EmailAccountDetails must run before those fields are read.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Net.Mail;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Log.Data.Entities;
using ralmeVio.Web.Contacts.elreRelServices;
using NReco.PdfGenerator;
using PageType = ralmeVio.CMS.PageType;
using Visitor = ralmeVio.Log.Data.Entities.Visitor;

namespace ralmeVio.Web
{
    public abstract partial class ContactBase : PopupControl, IFormTitles
    {
        #region members

        /// <summary>
        /// Backs SendAutoResponder and starts as true, so SaveContact sends an autoresponder unless
        /// a derived form turns it off. It is a plain field, not ViewState, so it starts over as
        /// true on each request.
        /// </summary>
        private bool sendAutoResponder = true;
        /// <summary>
        /// Backs SendEmailToFriend. When true, SaveContact ends by calling SendToFriend, and it
        /// returns at once without saving anything if ContactSendToFriendEnabled is "No".
        /// </summary>
        private bool sendEmailToFriend = false;
        /// <summary>
        /// Set by the derived form. SendToFriend passes it, together with From, to
        /// EmailUtilities.SendEmail.
        /// </summary>
        protected string FriendEmail { get; set; } = string.Empty;

        /// <summary>
        /// FillData sets this from CurrentContact for an authenticated visitor; otherwise it stays
        /// null.
        /// </summary>
        protected Contact contact;

        #endregion

        #region abstract members
        /// <summary>
        /// Values the derived form supplies for each submission. SaveContact copies them into
        /// ContactToSave, and Subject and Message also become the first two OtherDetails entries.
        /// </summary>
        protected abstract string Subject { get; }
        protected abstract string From { get; }
        /// <summary>
        /// To and TextTo are the recipients only when SaveContact runs with useValueByKey false. To
        /// is also always stored as the ContactSentEmail address, whatever recipient was finally
        /// chosen.
        /// </summary>
        protected abstract string To { get; }
        protected abstract string TextTo { get; }
        protected abstract string Message { get; }
        protected abstract string ExtraContent { get; }
        /// <summary>
        /// Called after Subject, Message and (when non-empty) ExtraContent are in the dictionary.
        /// The derived form appends its own pairs here, and the result becomes
        /// ContactToSave.OtherDetails.
        /// </summary>
        protected abstract void AddOtherDetails(SerializableDictionary<string, string> otherDetails);
        protected abstract ContactType ContactType { get; }
        /// <summary>
        /// Default activity type. ContactBaseActivityType replaces it when SectionActivityType
        /// names an enum member. This raw value still picks the autoresponder template and is the
        /// value checked against ContactActivityIgnoreNotification.
        /// </summary>
        protected abstract ContactActivityType ActivityType { get; }
        protected abstract DateTime ContactActivityDate { get; }
        protected abstract string FirstName { get; }
        protected abstract string LastName { get; }
        protected abstract string Phone { get; }
        /// <summary>
        /// SaveContact reads this with int.TryParse to pick a member signature, so a non-numeric or
        /// empty value gives member id 0.
        /// </summary>
        protected abstract string MemberId { get; }
        #endregion

        #region public members

        /// <summary>
        /// On the first read the default true is written into ViewState, so later reads and
        /// postbacks see a stored value. SaveContact copies it onto ContactToSave.
        /// </summary>
        public virtual bool UseForLeadRotation
        {
            get
            {
                if (ViewState["UseForLeadRotation"] == null) ViewState["UseForLeadRotation"] = true;
                return (bool) ViewState["UseForLeadRotation"];
            }
            set { ViewState["UseForLeadRotation"] = value; }
        }

        /// <summary>
        /// A ViewState value wins, then the site setting of the same name, else an empty string. A
        /// non-empty result overrides every other EmailTo choice in SaveContact.
        /// </summary>
        public string ListingContactFormsSendEmailTo
        {
            get
            {
                if (ViewState["ListingContactFormsSendEmailTo"] != null)
                    return (string)ViewState["ListingContactFormsSendEmailTo"];
                
                else if (SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "ListingContactFormsSendEmailTo") != null)
                    return SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "ListingContactFormsSendEmailTo");
                else
                    return string.Empty;
            }
            set
            {
                ViewState["ListingContactFormsSendEmailTo"] = value;
            }
        }

        /// <summary>
        /// Uses the same lookup order as ListingContactFormsSendEmailTo. SaveContact uses it as
        /// EmailTo only when useValueByKey is true, and a non-empty ListingContactFormsSendEmailTo
        /// still replaces it.
        /// </summary>
        public string SendEmailTo
        {
            get
            {
                if (ViewState["SendEmailTo"] != null)
                    return (string)ViewState["SendEmailTo"];
                
                else if (SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "SendEmailTo") != null)
                    return SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "SendEmailTo");
                else
                    return string.Empty;
            }
            set
            {
                ViewState["SendEmailTo"] = value;
            }
        }

        /// <summary>
        /// Lookup order is ViewState, then the site setting, which counts as true only when it
        /// equals "1", then the RunningOnline app setting. For RunningOnline, anything but "1",
        /// including a missing key, gives false. Example: with no site setting and
        /// RunningOnline="1", the result is true. When false, SaveContact sends the autoresponder
        /// with the GlobalEmailBcc app setting instead of the visitor's address.
        /// </summary>
        public bool SiteLaunched
        {
            get
            {
                if (ViewState["SiteLaunched"] != null)
                    return (bool)ViewState["SiteLaunched"];
                
                else if (SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "SiteLaunched") != null)
                    return (SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "SiteLaunched").Equals("1"));
                else if (ConfigurationManager.AppSettings["RunningOnline"] != "1")
                    return false;
                else
                    return true;
            }
            set
            {
                ViewState["SiteLaunched"] = value;
            }
        }

        /// <summary>
        /// A ViewState value wins, else the site setting; both go through bool.Parse, so text other
        /// than true or false (any case) throws. With neither present the result is false. When
        /// true, SaveContact creates a buyer account for the contact it just saved.
        /// </summary>
        public virtual bool AutomaticallyCreateMyAccount
        {
            get
            {
                var result = false;
                if (ViewState["AutomaticallyCreateMyAccount"] == null)
                {
                    if (SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "AutomaticallyCreateMyAccount") != null)
                        result = bool.Parse(SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "AutomaticallyCreateMyAccount"));
                }
                else
                {
                    result = bool.Parse(ViewState["AutomaticallyCreateMyAccount"].ToString());
                }
                return result;
            }
            set
            {
                ViewState["AutomaticallyCreateMyAccount"] = value;
            }
        }

        /// <summary>
        /// Derived forms can override this. It is only copied onto ContactToSave.
        /// </summary>
        public virtual bool OverrideManagingAgent => false;
        /// <summary>
        /// Reads ViewState only and has no site-setting fallback here. SaveContact copies this raw
        /// value, while SendToFriend looks up the site setting itself when it is empty.
        /// </summary>
        public string GlobalEmailCc
        {
            get
            {
                if (ViewState["GlobalEmailCc"] != null) return (string)ViewState["GlobalEmailCc"];
                return string.Empty;
            }
            set { ViewState["GlobalEmailCc"] = value; }
        }

        /// <summary>
        /// Returns true only on the first read while the ViewState key is missing, and writes false
        /// at the same time. Later reads in this request, and on postbacks where ViewState is kept,
        /// return false.
        /// </summary>
        protected bool FirstLoad
        {
            get
            {
                if (ViewState["FirstLoad"] == null)
                {
                    ViewState["FirstLoad"] = false;
                    return true;
                }
                return (bool)ViewState["FirstLoad"];
            }
        }
        #endregion

        #region protected members
        /// <summary>
        /// Looks up a resource string by ActivityShortName, which defaults to the
        /// ContactBaseActivityType name.
        /// </summary>
        protected string ActivityTypeDescription => syriVoResourceManager.GetContactActivityString(ActivityShortName);
        /// <summary>
        /// Wraps Message and ExtraContent in the site's main email HTML for BaseUrl. It is built
        /// again on every read.
        /// </summary>
        protected string EmailHtml => EmailUtilities.EmailMainHtml(BaseUrl, Message, ExtraContent, SiteId, false);

        /// <summary>
        /// Thread-static, so requests on different threads keep separate values.
        /// EmailAccountDetails clears both, and sets them only when a MyAccount template exists and
        /// a base URL is found. SendAccountDetails_AddActivity and SaveBuyersAccount read them
        /// right after that call, on the same thread, to fill the activity's OtherDetails; without
        /// a template they stay empty.
        /// </summary>
        [ThreadStatic]
        protected static string emailMessage = string.Empty;
        [ThreadStatic]
        protected static string emailSubject = string.Empty;

        #region virtual
        /// <summary>
        /// Returns the ViewState value or an empty string. It is only passed along in
        /// ContactToSave.
        /// </summary>
        public virtual string AdditionalSubject
        {
            get
            {
                if (ViewState["AdditionalSubject"] != null) return (string)ViewState["AdditionalSubject"];
                return string.Empty;
            }
            set { ViewState["AdditionalSubject"] = value; }
        }

        /// <summary>
        /// Returns the ViewState value, else the full base path from RewriterUrlUtil. It feeds the
        /// email HTML wrappers and ContactToSave.
        /// </summary>
        public virtual string BaseUrl
        {
            get
            {
                if (ViewState["BaseUrl"] != null) return (string)ViewState["BaseUrl"];
                return RewriterUrlUtil.GetFullBasePath();
            }
            set { ViewState["BaseUrl"] = value; }
        }
        #endregion

        /// <summary>
        /// ViewState starts at 0, but a site setting that is present overwrites ViewState on every
        /// read, so it beats any value given through the setter. The stored text goes through
        /// int.Parse, so a non-numeric setting throws. A non-zero result is cast to PageType by
        /// RegisterContact, which then redirects to that page.
        /// </summary>
        public int ContactFormRedirectToPage
        {
            get
            {
                if (ViewState["ContactFormRedirectToPage"] == null) ViewState["ContactFormRedirectToPage"] = 0;
                if (SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "ContactFormRedirectToPage") != null) ViewState["ContactFormRedirectToPage"] = SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "ContactFormRedirectToPage");
                return int.Parse(ViewState["ContactFormRedirectToPage"].ToString());
            }
            set
            {
                ViewState["ContactFormRedirectToPage"] = value;
            }
        }

        /// <summary>
        /// Wraps the plain fields above, so a value set here lasts only for the current request.
        /// </summary>
        protected bool SendAutoResponder { get => sendAutoResponder; set => sendAutoResponder = value; }

        protected bool SendEmailToFriend { get => sendEmailToFriend; set => sendEmailToFriend = value; }

        #endregion
        
        #region Public static

        /// <summary>
        /// Builds the MyAccount email from the global template (site 0), splices in the site's own
        /// template body and a signature, and fills the placeholders. These are the contact's
        /// username and password, a realtor name and reply address, the account page link and the
        /// site name. Nothing is sent, and the thread-static fields stay empty, when there is no
        /// global template or no base URL.
        /// </summary>
        public static void EmailAccountDetails(Contact contact, int siteId, int loggedMemberSite)
        {
            var site = CMS.Data.Entities.Site.GetSiteById(siteId);
            var subject = string.Empty;
            var message = string.Empty;
            var previewUrl = string.Empty;
            var receiver = string.Empty;
            var baseUrl = RewriterUrlUtil.GetFullBasePath();
            emailMessage = string.Empty;
            emailSubject = string.Empty;

            Member loggedIn = null;
            // The member on the contact's MemberSite comes first. loggedMemberSite is used only
            // when that chain gives null. An id of null or 0 means no member, so loggedIn stays
            // null.
            var loggedInId = contact.MemberSite?.Member?.Id ?? MemberUser.GetMemberId(loggedMemberSite);
            if (loggedInId != null && loggedInId != 0) loggedIn = Member.GetByMemberId((int)loggedInId);

            // Site 0 gives the global template that holds the marker layout. The second call gives
            // the site's own template, whose body replaces the marked block.
            var siteAutoResponder = EmailAutoresponder.GetEmailAutoresponder(ContactActivityType.MyAccount, 0);
            var siteAutoResponderHost = EmailAutoresponder.GetEmailAutoresponder(ContactActivityType.MyAccount, siteId);

            // Tries the member's default signature for the site first. IsDefault is nullable, and
            // null counts as not default.
            var siteSignature =
                EmailSignature.GetEmailSignatures(loggedInId, siteId)
                    .FirstOrDefault(b => b.IsDefault != null && (bool) b.IsDefault);

            // Falls back to a site-wide default signature, one with no MemberId.
            if (siteSignature == null)
            {
                siteSignature =
                    EmailSignature.GetEmailSignatures(siteId)
                        .FirstOrDefault(sig => sig.MemberId == null && (sig.IsDefault != null && (bool) sig.IsDefault));
            }

            if (siteAutoResponder != null && !string.IsNullOrEmpty(baseUrl))
            {
                // Starts from the global body. Marker positions below are measured on
                // siteAutoResponder.Body, while replacements are applied to this working copy.
                var siteAutoResponderHostBody = siteAutoResponder.Body;

                #region SETTING THE SITE AUTO RESPONDER

                if (!string.IsNullOrEmpty(siteAutoResponderHost?.Body))
                {
                    // Cuts the whole block from the start of <!--AUTORESPONDER--> to the end of
                    // <!--!AUTORESPONDER--> and replaces it with the site body. Example:
                    // "A<!--AUTORESPONDER-->x<!--!AUTORESPONDER-->B" has the start at 1 and the
                    // end at 22+21=43, so Substring(1,42) is the block, and a site body "Y" gives
                    // "AYB". The global body must hold both markers, start before end.
                    var autoResponderText = siteAutoResponder.Body.IndexOf("<!--AUTORESPONDER-->", StringComparison.Ordinal);
                    var endautoResponderText = siteAutoResponder.Body.IndexOf("<!--!AUTORESPONDER-->", StringComparison.Ordinal) + "<!--!AUTORESPONDER-->".Length;
                    var custonAutoResponderBody = siteAutoResponder.Body.Substring(autoResponderText, endautoResponderText - autoResponderText);
                    siteAutoResponderHostBody = siteAutoResponderHostBody.Replace(custonAutoResponderBody, siteAutoResponderHost.Body);
                }
                else
                {
                    // With no site body, only the markers are removed, and the global default text
                    // between them stays.
                    siteAutoResponderHostBody = siteAutoResponderHostBody.Replace("<!--AUTORESPONDER-->", "");
                    siteAutoResponderHostBody = siteAutoResponderHostBody.Replace("<!--!AUTORESPONDER-->", "");
                }

                #endregion

                #region SETTING THE SITE SIGNATURE

                if (!string.IsNullOrEmpty(siteSignature?.Body))
                {
                    // Same block cut for the signature: everything from <!--SIGNATURE--> through
                    // <!--!SIGNATURE--> in the global body is replaced by the chosen signature's
                    // body. Both markers must be present.
                    var signatureText = siteAutoResponder.Body.IndexOf("<!--SIGNATURE-->", StringComparison.Ordinal);
                    var signatureEndText = siteAutoResponder.Body.IndexOf("<!--!SIGNATURE-->", StringComparison.Ordinal) + "<!--!SIGNATURE-->".Length;
                    var custonSignatureBody = siteAutoResponder.Body.Substring(signatureText, signatureEndText - signatureText);
                    siteAutoResponderHostBody = siteAutoResponderHostBody.Replace(custonSignatureBody, siteSignature.Body);
                }
                else
                {
                    // With no signature, the markers are removed and the global default signature
                    // text stays.
                    siteAutoResponderHostBody = siteAutoResponderHostBody.Replace("<!--SIGNATURE-->", "");
                    siteAutoResponderHostBody = siteAutoResponderHostBody.Replace("<!--!SIGNATURE-->", "");
                }

                #endregion
            
                message = siteAutoResponderHostBody;

                var url = string.Empty;

                // The buyer signup page, when configured, wins over the MyAccount home page
                // because it is assigned second. If neither is configured, url stays empty.
                if(RewriteUrlHelper.MyAccountHomePage() != string.Empty)
                    url = RewriteUrlHelper.GetPage(PageType.MyAccount,false,siteId);

                if (RewriteUrlHelper.BuyersMyAccountSignup(PageType.MyAccountBuyer) != string.Empty)
                    url = RewriteUrlHelper.GetPage(PageType.MyAccountBuyerSignup,false,siteId);

                // ContactPassword is whatever the contact holds at this point, for example the
                // numeric password SaveBuyersAccount has just created and saved.
                message = message.Replace("<!--USERNAME-->", contact.ContactUsername);
                message = message.Replace("<!--PASSWORD-->", contact.ContactPassword);

                if (loggedIn != null)
                {
                    // The reply address is the member's first personal email marked ShowOnline; if
                    // there is none, the site SendEmailTo setting is used. This lookup uses
                    // RewriteUrlHelper.SiteID, while the fallback uses the siteId argument.
                    var personEmail = loggedIn.ContactablePersonForSite(RewriteUrlHelper.SiteID).PersonEmails.Where(b => b.Email.ShowOnline == true && b.Email.EmailType == EmailType.Personal).Select(b => b.Email.EmailAddres).FirstOrDefault();

                    message = message.Replace("<!--REALTORNAME-->", loggedIn.Person.FullName);
                    message = message.Replace("<!--SENDEMAILTO-->", !string.IsNullOrEmpty(personEmail) ? personEmail : Setting.SelSettingBySiteIdSettingsKey(siteId, "SendEmailTo").Value.ToString());
                }
                else
                {
                    // With no member, the site name and the site's SendEmailTo setting fill the
                    // same two placeholders.
                    message = message.Replace("<!--REALTORNAME-->", site.Name);
                    message = message.Replace("<!--SENDEMAILTO-->", Setting.SelSettingBySiteIdSettingsKey(siteId, "SendEmailTo").Value);
                }

                var myAccountPage = baseUrl + "/" + RewriterUrlUtil.ToSeoUrl(url);

                // Only the exact value "On" turns this on. The plain link is then replaced by a
                // siterequest.ashx URL whose k parameter is the encrypted query of contact id,
                // site id and the URL-encoded original link.
                var ma = SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(siteId), "MyAccountAutoLogin") == "On";
                if (ma)
                {
                    myAccountPage = EncryptDecrypt.Encrypt($"userId={contact.Id}&siteId={siteId}&redirectUrl={HttpUtility.UrlEncode(myAccountPage)}", true);
                    myAccountPage = baseUrl + "/siterequest.ashx?k=" + myAccountPage;
                }

                message = message.Replace("<!--MYACCOUNTPAGE-->", myAccountPage);

                message = message.Replace("<!--SITE-->", site.Name);

                // This wrapped HTML is what is sent, and also what emailMessage records.
                var emailBody = EmailUtilities.EmailMainHtml(baseUrl, message, string.Empty, siteId, false);

                // Uses the global subject with <!--SITE--> replaced; a non-empty site template
                // subject replaces it below.
                subject = siteAutoResponder.Subject.Replace("<!--SITE-->", site.Name);
                // previewUrl takes the contact's email address and goes as the second SendEmail
                // argument, so contact.ContactEmail and its Email must be set. receiver starts as
                // the site's SendEmailTo setting.
                previewUrl = contact.ContactEmail.Email.EmailAddres;
                receiver = Setting.SelSettingBySiteIdSettingsKey(siteId, "SendEmailTo").Value;

                if (!string.IsNullOrEmpty(siteAutoResponderHost?.Subject)) subject = siteAutoResponderHost.Subject.Replace("<!--SITE-->", site.Name);

                emailMessage = emailBody;
                emailSubject = subject;

                // A personal email of the member, when found, replaces receiver. Unlike the
                // reply-address lookup above, this one does not require ShowOnline and uses the
                // siteId argument.
                if (loggedInId != null && loggedInId != 0)
                {
                    var memberEmail = Member.GetByMemberId((int)loggedInId).ContactablePersonForSite(siteId).PersonEmails.FirstOrDefault(p => p.Email.EmailType == EmailType.Personal);

                    if (memberEmail?.Email != null) receiver = memberEmail.Email.EmailAddres;
                }

                EmailUtilities.SendEmail(receiver, previewUrl, subject, emailBody);
            }
        }

        /// <summary>
        /// Loads the contact by id and hands it to the overload below, which returns 0 for a null
        /// contact.
        /// </summary>
        public static int SendAccountDetails_AddActivity(int contactId, int siteId, int loggedMemberSite)
        {
            var contact = Contact.GetContactById(contactId);
            return SendAccountDetails_AddActivity(contact, siteId, loggedMemberSite);
        }

        /// <summary>
        /// Returns 1 once the email step finishes, whether or not an activity is logged. It returns
        /// 0 for a null contact or for any exception, which is swallowed here. An activity is
        /// recorded only when the site setting SaveSendAccountDetailsActivity is exactly "On".
        /// </summary>
        public static int SendAccountDetails_AddActivity(Contact contact, int siteId, int loggedMemberSite)
        {
            var result = 1;
            try
            {
                if (contact != null)
                {
                    EmailAccountDetails(contact, siteId, loggedMemberSite);

                    var saveairty = "On" == SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(siteId), "SaveSendAccountDetailsActivity");
                    if (saveairty)
                    {
                        // OtherDetails holds emailSubject and emailMessage as set by
                        // EmailAccountDetails just above on this thread; both are empty if no
                        // template was found. EmailSentTo needs contact.ContactEmail.Email to be
                        // set.
                        var activity = new ContactActivity
                        {
                            ActivityDate = DateTime.Now,
                            Contact = contact,
                            Status = ActivityStatus.Created,
                            ActivityType = ContactActivityType.SendAccountDetails,
                            ShortName = syriVoResourceManager.GetContactActivityString(ContactActivityType.SendAccountDetails.ToString()),
                            ActivityDescription = syriVoResourceManager.GetString("Admin_Contacts", "Account_Details_Sent"),
                            OtherDetails =
                                new SerializableDictionary<string, string>
                                {
                                    {syriVoResourceManager.GetString("Listing", "Subject"), emailSubject},
                                    {syriVoResourceManager.GetString("Listing", "Message"), emailMessage}
                                }.XmlToString(),
                            EmailSentTo = contact.ContactEmail.Email.EmailAddres
                        };
                        activity.SaveOrUpdate();

                        // LastActivity is updated only when SaveOrUpdate produced a non-zero Id.
                        if (activity.Id != 0)
                        {
                            contact.LastActivity = DateTime.Now;
                            contact.Save();
                        }

                        // A service built for the site is given a contact event made from the
                        // saved activity, with the site's HomeUrl, or an empty string when it is
                        // null.
                        var service = new elreRelFollowUpBossService(siteId);

                        service.ProcessActivity(LocalEvent.CreateContactEvent(contact, activity.ActivityType,
                            activity.ActivityDescription, CMS.Data.Entities.Site.GetSiteById(siteId).HomeUrl ?? "",
                            activity.OtherDetails,
                            "", "", ""));
                    }
                }
                else result = 0;
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Loads the contact by id and hands it to the overload below.
        /// </summary>
        public static bool HasMyAccount(int contactId)
        {
            var contact = Contact.GetContactById(contactId);
            return HasMyAccount(contact);
        }

        /// <summary>
        /// True only for a contact with a non-zero Id whose username and password are both
        /// non-empty. Null or unsaved contacts give false.
        /// </summary>
        public static bool HasMyAccount(Contact contact)
        {
            if (contact != null && contact.Id != 0)
            {
                if (!string.IsNullOrEmpty(contact.ContactUsername) && !string.IsNullOrEmpty(contact.ContactPassword))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the contact by id and hands it to the overload below.
        /// </summary>
        public static int SaveBuyersAccount(int contactId, int siteId, int loggedMemberSite)
        {
            var contact = Contact.GetContactById(contactId);
            return SaveBuyersAccount(contact, siteId, loggedMemberSite);
        }

        /// <summary>
        /// Returns 1 even when nothing is done, such as for an existing account or a contact
        /// without an email. It returns 0 only when an exception is caught, for example a null
        /// contact: HasMyAccount(null) is false, so contact.ContactEmail is then read on null.
        /// </summary>
        public static int SaveBuyersAccount(Contact contact, int siteId, int loggedMemberSite)
        {
            var result = 1;
            try
            {
                if (!HasMyAccount(contact))
                {
                    if (contact.ContactEmail != null && contact.ContactEmail.Email != null)
                    {
                        // The contact is saved with a numeric password and the email address as
                        // username before EmailAccountDetails runs, so the email carries the new
                        // credentials.
                        contact.ContactPassword = PasswordGenerator.Generate(PasswordCharacterType.Numeric);
                        contact.ContactUsername = contact.ContactEmail.Email.EmailAddres.ToString();
                        contact.Save();

                        EmailAccountDetails(contact, siteId, loggedMemberSite);

                        // Uses the same "On" setting as the send-details path, but records the
                        // activity as MyAccount with the Account_Created description.
                        var saveairty = "On" == SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(siteId), "SaveSendAccountDetailsActivity");
                        if (saveairty)
                        {
                            ContactActivity activity = new ContactActivity
                            {
                                ActivityDate = DateTime.Now,
                                Contact = contact,
                                Status = ActivityStatus.Created,
                                ActivityType = ContactActivityType.MyAccount,
                                ShortName = syriVoResourceManager.GetContactActivityString(ContactActivityType.MyAccount.ToString()),
                                ActivityDescription = syriVoResourceManager.GetString("Admin_Contacts", "Account_Created"),
                                OtherDetails =
                                    new SerializableDictionary<string, string>
                                    {
                                        {syriVoResourceManager.GetString("Listing", "Subject"), emailSubject},
                                        {syriVoResourceManager.GetString("Listing", "Message"), emailMessage}
                                    }.XmlToString(),
                                EmailSentTo = contact.ContactEmail.Email.EmailAddres
                            };
                            activity.SaveOrUpdate();

                            // LastActivity is updated only when the activity got a non-zero Id.
                            if (activity.Id != 0)
                            {
                                contact.LastActivity = DateTime.Now;
                                contact.Save();
                            }

                            // Same event hand-off as in SendAccountDetails_AddActivity.
                            var service = new elreRelFollowUpBossService(siteId);

                            service.ProcessActivity(LocalEvent.CreateContactEvent(contact, activity.ActivityType,
                                activity.ActivityDescription, CMS.Data.Entities.Site.GetSiteById(siteId).HomeUrl ?? "",
                                activity.OtherDetails,
                                "", "", ""));
                        }
                    }
                }
            }
            catch
            {
                result = 0;
            }
            return result;
        }
        #endregion

        #region protected

        /// <summary>
        /// Runs unless ContactSendToFriendEnabled is exactly "No". The mail goes out only when From
        /// is non-empty, using Subject and the EmailHtml wrapper with From and FriendEmail.
        /// </summary>
        protected void SendToFriend()
        {
            if (ContactSendToFriendEnabled != "No")
            {
                var globalEmailCcTmp = GlobalEmailCc;
                if (string.IsNullOrEmpty(globalEmailCcTmp)) globalEmailCcTmp = SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(SiteId), "GlobalEmailCc");

                var setExernalUseActivityTypeOverrule = false;
                // ContactActivityIgnoreNotification contains a list of activity types that should not be emailed to staff
                var ignoreActivitiesNotificationToAgents = SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(SiteId), "ContactActivityIgnoreNotification");
                if (!string.IsNullOrEmpty(ignoreActivitiesNotificationToAgents) && ignoreActivitiesNotificationToAgents.IndexOf((ActivityType.ToString())) >= 0)
                {
                    setExernalUseActivityTypeOverrule = true;
                }
                if (!string.IsNullOrEmpty(From))
                {
                    if (setExernalUseActivityTypeOverrule) globalEmailCcTmp = string.Empty;
                    EmailUtilities.SendEmail(From, FriendEmail, Subject, EmailHtml);
                }
            }
        }

        protected bool SendEmailAndRegisterContact()
        {
            // Alert on, with useValueByKey and providedFullUrl both false.
            return RegisterContact(true, false);
        }

        protected bool SendEmailAndRegisterContact(bool useValueByKey)
        {
            return RegisterContact(true, useValueByKey);
        }

        protected bool SendEmailAndRegisterContact(bool withAlert, bool useValueByKey)
        {
            return RegisterContact(withAlert, useValueByKey, false);
        }

        /// <summary>
        /// The two-argument form fixes useValueByKey to false and passes on to the three-argument
        /// overload.
        /// </summary>
        protected bool RegisterContact(bool withAlert, bool providedFullUrl = false)
        {
            return RegisterContact(withAlert, false, providedFullUrl);
        }

        /// <summary>
        /// The ViewState value wins, else the localized Sent_succesfully message. RegisterContact
        /// puts it inside a single-quoted alert script.
        /// </summary>
        public virtual string SuccessMessage
        {
            get
            {
                if (ViewState["SuccessMessage"] != null) return (string)ViewState["SuccessMessage"];
                return syriVoResourceManager.GetString("Messages", "Sent_succesfully");
            }
            set { ViewState["SuccessMessage"] = value; }
        }

        /// <summary>
        /// Returns false only when an exception other than SmtpException comes out of SaveContact
        /// or the redirect step. SMTP failures are logged, return true and still show the success
        /// alert to the visitor.
        /// </summary>
        protected bool RegisterContact(bool withAlert, bool useValueByKey, bool providedFullUrl = false)
        {
            var result = true;
            try
            {
                // Visitor logging is best effort: any failure is swallowed so it never stops the
                // contact from being saved. The flag passed is the session's JAVASCRIPT_Disabled
                // value as text, or an empty string.
                Visitor.Save(Visitor.CurrentVisitor, Session["JAVASCRIPT_Disabled"] != null ? Session["JAVASCRIPT_Disabled"].ToString() : string.Empty);
            }
            catch{}

            try
            {
                SaveContact(useValueByKey, providedFullUrl);
                // A non-zero ContactFormRedirectToPage sends the browser to that page type's URL,
                // turned into an SEO URL when URL rewriting is on; no alert is registered on that
                // path.
                if (ContactFormRedirectToPage != 0)
                {
                    var pageToTransfer = RewriteUrlHelper.GetPage((PageType) ContactFormRedirectToPage, false);
                    if (RewriteUrlHelper.RewriteURL) pageToTransfer = RewriterUrlUtil.ToSeoUrl(pageToTransfer) ?? "";
                    Response.Redirect(pageToTransfer);
                }
                else
                {
                    // Registered on the parent page under the key sendEmailOK; the script also
                    // defines a global sentOk = true.
                    if(withAlert) ScriptManager.RegisterStartupScript(Parent.Page, Parent.Page.GetType(), "sendEmailOK", "alert('" + SuccessMessage + @"'); var sentOk = true;", true);
                } 
                // Reached only when saving and the redirect or alert step finished without
                // throwing.
                OnExit(new EventArgs());   
            }
            catch (SmtpException e)
            {
                // The SMTP path repeats the success alert on the parent page after logging the
                // exception.
                result = true;
                ObjectDumper.Error(e);
                if (withAlert)
                    ScriptManager.RegisterStartupScript(Parent.Page, Parent.Page.GetType(), "sendEmailOK",
                        "alert('" + SuccessMessage + @"'); var sentOk = true;", true);
            }
            catch (Exception ex)
            {
                result = false;
                ObjectDumper.Error(ex);
                // The error alert is registered on this control, not the parent page, under the
                // key sendEmailBAD.
                if(withAlert) ScriptManager.RegisterStartupScript(this, GetType(), "sendEmailBAD", "alert('" + syriVoResourceManager.GetString("Error", "Error_processing_request") + "');", true);
            }
            return result;
        }

        /// <summary>
        /// Subject for Autoresponder
        /// </summary>
        protected virtual string AutoResponderSubject => syriVoResourceManager.GetString("Messages", "AutoResponderSubject");

        /// <summary>
        /// Default autoresponder body; SaveContact replaces it with a template body when one
        /// exists.
        /// </summary>
        protected virtual string AutoResponderBody => syriVoResourceManager.GetString("Messages", "AutoResponderBody");

        /// <summary>
        /// Steps in order: build a ContactToSave from the form and settings, choose EmailTo,
        /// collect OtherDetails, save through ContactToSave.SaveContact, optionally create a buyer
        /// account, record a ContactSentEmail, send the autoresponder, then the send-to-friend
        /// email. Nothing is saved when this is a send-to-friend form and the site turns that
        /// feature off.
        /// </summary>
        protected void SaveContact(bool useValueByKey, bool providedFullUrl = false)
        {
            if (SendEmailToFriend && ContactSendToFriendEnabled == "No") return;

            // ActivityType here is ContactBaseActivityType, which the section setting can
            // override. Email is the visitor's From address.
            var cToSave = new ContactToSave
            {
                OverrideManagingAgent = OverrideManagingAgent, SiteLaunched = SiteLaunched, SiteId = SiteId, ContactType = ContactType,
                ActivityType = ContactBaseActivityType, ActivityDescription = ActivityTypeDescription, ContactActivityDate = ContactActivityDate,
                AdditionalSubject = AdditionalSubject, ActivityShortName = ActivityShortName, Message = Message, Email = From,
                FirstName = FirstName, LastName = LastName, ContactPhone = Phone, MemberId = MemberId, GlobalEmailCc = GlobalEmailCc,
                ListingContactFormsSendEmailTo = ListingContactFormsSendEmailTo
            };

            try
            {
                // The IP is best effort: REMOTE_ADDR or an empty string, and any exception is
                // swallowed.
                if (HttpContext.Current != null) cToSave.IP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"] ?? "";
            }
            catch{}

            // EmailTo order of choice: ListingContactFormsSendEmailTo when non-empty, else
            // SendEmailTo when useValueByKey, else To. SendTextTo is set only on the To path.
            if (useValueByKey) cToSave.EmailTo = SendEmailTo;
            else
            {
                cToSave.EmailTo = To;
                cToSave.SendTextTo = TextTo;
            }

            if (!string.IsNullOrEmpty(ListingContactFormsSendEmailTo))
            {
                cToSave.EmailTo = ListingContactFormsSendEmailTo;
            }

            // The keys are localized resource labels. ExtraContent is added only when non-empty,
            // and then the derived form adds its own entries.
            var otherDetails = new SerializableDictionary<string, string>
            {
                {syriVoResourceManager.GetString("Listing", "Subject"), Subject},
                {syriVoResourceManager.GetString("Listing", "Message"), Message}
            };

            if (!string.IsNullOrEmpty(ExtraContent))
                    otherDetails.Add(syriVoResourceManager.GetString("Admin_Contacts", "OtherDetails"), ExtraContent);

            AddOtherDetails(otherDetails);

            cToSave.OtherDetails = otherDetails;
            cToSave.UseForLeadRotation = UseForLeadRotation;
            cToSave.BaseUrl = BaseUrl;
            cToSave.DetailsPageUrl = DetailsPageUrl;
            cToSave.SendMessageInText = SendMessageInText;

            // Everything after this reads the saved contact through cToSave.ThisContact.
            cToSave.SaveContact(providedFullUrl);

            // Passes the request's site id and 0 for loggedMemberSite. SaveBuyersAccount catches
            // its own failures, and its return value is ignored here.
            if (AutomaticallyCreateMyAccount)
            {
                SaveBuyersAccount(cToSave.ThisContact.Id, RewriteUrlHelper.SiteID, 0);
            }
            
            // The sent-message record takes a new OtherToSend email built from To, not from the
            // resolved EmailTo.
            var contactSentEmail = Factory<calviNoDataContext>.GetNewEntity<ContactSentEmail, int>();
            contactSentEmail.DateSent = DateTime.Now;
            contactSentEmail.Message = Message;
            contactSentEmail.ExtraContent = ExtraContent;
            contactSentEmail.Contact = cToSave.ThisContact;
            contactSentEmail.Email = new Email {EmailAddres = To, EmailType = EmailType.OtherToSend};

            ContactSentEmail.Save(contactSentEmail);
            // The autoresponder address starts as the first entry of the comma-separated EmailTo.
            // SendAutoresponderFrom, or the managing-member rule, can then replace it.
            if (SendAutoResponder)
            {
                var sendMsgsToManagingAgent = SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(SiteId), "SendEmailsToManagingAgent");
                var emailTo = cToSave.EmailTo;
                if (emailTo.IndexOf(",") != -1)
                {
                    emailTo = emailTo.Substring(0, emailTo.IndexOf(","));
                }
                // SendAutoresponderFrom indicates which email address is used for the contact 
                // Global - the global site email address
                // POC - the first email address the contact form is sent to
                // Email address - that email address
                var sendAutoresponderFrom = SendAutoresponderFrom;

                // The control's own SendAutoresponderFrom wins; the site setting is used only when
                // it is empty.
                if (string.IsNullOrEmpty(sendAutoresponderFrom))
                    sendAutoresponderFrom =
                    SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(SiteId), "SendAutoresponderFrom");

                if (!string.IsNullOrEmpty(sendAutoresponderFrom))
                {
                    // "Global" uses the site SendEmailTo setting when it is set, and otherwise
                    // keeps the first EmailTo entry. "POC" takes the first EmailTo entry again.
                    // Any other value that is a valid email address is used as it is, and anything
                    // else keeps the default.
                    if (sendAutoresponderFrom == "Global" && !string.IsNullOrEmpty(SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(SiteId), "SendEmailTo")))
                    {
                        emailTo = SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(SiteId), "SendEmailTo");
                    }
                    else if (sendAutoresponderFrom == "POC")
                    {
                        if (cToSave.EmailTo.IndexOf(",")!=-1) emailTo = cToSave.EmailTo.Substring(0, cToSave.EmailTo.IndexOf(","));
                        else emailTo = cToSave.EmailTo;
                    }
                    else if (EmailUtilities.IsValidEmail(sendAutoresponderFrom))
                    {
                        emailTo = sendAutoresponderFrom;
                    }
                }
                else
                {
                    // With no SendAutoresponderFrom at all, the managing member's first online
                    // personal email replaces the default. This happens only when the site setting
                    // SendEmailsToManagingAgent has any non-empty value and such an email exists.
                    var memberEmail = string.Empty;
                    if (cToSave != null && cToSave.ThisContact != null && cToSave.ThisContact.MemberSite != null)
                    {
                        memberEmail = cToSave.ThisContact.MemberSite.Member.ContactablePersonForSite(SiteId)
                            .PersonEmails.Where(
                                pe => pe.Email.EmailType == EmailType.Personal && pe.Email.ShowOnline == true)
                            .Select(pe => pe.Email.EmailAddres).FirstOrDefault();

                        if (!string.IsNullOrEmpty(sendMsgsToManagingAgent) && !string.IsNullOrEmpty(memberEmail))
                        {
                            emailTo = memberEmail;
                        }
                    }
                }
                // Nothing is sent when no address was found.
                if (!string.IsNullOrEmpty(emailTo))
                {
                    // The resource body is wrapped in a div and the resource subject is used; both
                    // are replaced when a template is found.
                    var body = string.Format("<div style='top:40px;'>{0}</div>", AutoResponderBody);
                    var subject = AutoResponderSubject;
                    var signature = "";

                    // mb stays 0 for a non-numeric MemberId. With SendEmailsToManagingAgent set
                    // and a managing member present, that member's id is used instead.
                    int.TryParse(MemberId, out var mb);

                    if (!string.IsNullOrEmpty(sendMsgsToManagingAgent) && cToSave?.ThisContact?.MemberSite?.Member != null)
                    {
                        mb = cToSave.ThisContact.MemberSite.MemberId;
                    }

                    var memberSignature = EmailSignature.GetDefaultSignatureByMemberID(mb, SiteId);
                    var siteSignature = EmailSignature.GetSiteDefaultSignature(SiteId);

                    // A member's default signature wins over the site default; with neither, no
                    // signature is added.
                    if (memberSignature != null) signature = memberSignature.Body;
                    else if (siteSignature != null) signature = siteSignature.Body;

                    // Looks for a template for the raw ActivityType on this site, else the site's
                    // default template. The extra listing text below uses cToSave.ActivityType,
                    // which is ContactBaseActivityType.
                    var templat = EmailAutoresponder.GetEmailAutoresponder(ActivityType, SiteId);

                    if (templat == null) templat = EmailAutoresponder.GetDefaultAutoresponder(SiteId);

                    if (templat != null)
                    {
                        subject = templat.Subject;
                        // With a template, the extra listing text is added after a <br />; it is
                        // empty for activity types other than the three listing ones.
                        body = templat.Body +"<br />"+CreateAdditionalMessageInformation(cToSave.ActivityType, ExtraContent);
                    }
                    else
                    {
                        // Without a template, the extra listing text replaces the resource body
                        // only when it is non-empty.
                        var additionalInformation = CreateAdditionalMessageInformation(cToSave.ActivityType, ExtraContent);
                        if (!string.IsNullOrEmpty(additionalInformation)) body = additionalInformation;
                    }
                    // A signature, if there is one, is added after two line breaks.
                    if (!string.IsNullOrEmpty(signature)) body = body + "<br /> <br />" + signature;

                    var emailBody = EmailUtilities.EmailMainHtml(BaseUrl, body, null, SiteId, false);
                    var site = CMS.Data.Entities.Site.GetSiteById(SiteId);

                    // Before launch or on a disabled site, the second address is the
                    // GlobalEmailBcc app setting instead of the visitor's email.
                    if (SiteLaunched && site.IsEnabled)
                    {
                        EmailUtilities.SendEmail(emailTo, cToSave.Email, subject, emailBody);
                    }
                    else
                    {
                        EmailUtilities.SendEmail(emailTo, ConfigurationManager.AppSettings["GlobalEmailBcc"], subject, emailBody);
                    }
                }
            }
            // The send-to-friend mail goes last, after the contact and its records are saved.
            if(SendEmailToFriend) SendToFriend();
        }

        /// <summary>
        /// Returns extraContent unchanged for the three listing activity types (contact form,
        /// favorite, send to friend) and an empty string for every other type.
        /// </summary>
        private string CreateAdditionalMessageInformation(ContactActivityType activityType, string extraContent)
        {
            if (activityType == ContactActivityType.ListingContactForm
             || activityType == ContactActivityType.ListingFavorite
             || activityType == ContactActivityType.ListingSendToFriendForm)
            {
                return extraContent;
            }
            else return string.Empty;
        }

        /// <summary>
        /// Derived forms can override this; it is only copied onto ContactToSave.
        /// </summary>
        protected virtual bool SendMessageInText => false;

        /// <summary>
        /// SectionActivityType must match an enum member name exactly, case included, because
        /// Enum.IsDefined with a string compares names only. Otherwise, or when it is empty,
        /// ActivityType is used.
        /// </summary>
        public ContactActivityType ContactBaseActivityType
        {
            get
            {

                if (!string.IsNullOrEmpty(SectionActivityType) && Enum.IsDefined(typeof(ContactActivityType), SectionActivityType))
                    return (ContactActivityType) Enum.Parse(typeof (ContactActivityType), SectionActivityType);
                else
                    return ActivityType;
            }
        }

        /// <summary>
        /// Null when not set, which makes ContactBaseActivityType fall back to ActivityType.
        /// </summary>
        public string SectionActivityType
        {
            get
            {
                if (ViewState["SectionActivityType"] != null) return (string)ViewState["SectionActivityType"];
                return null;
            }
            set { ViewState["SectionActivityType"] = value; }
        }

        /// <summary>
        /// The ViewState value wins, else the name of ContactBaseActivityType. It also keys the
        /// ActivityTypeDescription resource lookup.
        /// </summary>
        public virtual string ActivityShortName
        {
            get
            {
                if (ViewState["ActivityShortName"] != null) return (string)ViewState["ActivityShortName"];
                return ContactBaseActivityType.ToString();
            }
            set { ViewState["ActivityShortName"] = value; }
        }

        /// <summary>
        /// Null when not set.
        /// </summary>
        public string FormTitle
        {
            get
            {
                if (ViewState["FormTitle"] != null) return (string)ViewState["FormTitle"];
                return null;
            }
            set { ViewState["FormTitle"] = value; }
        }

        /// <summary>
        /// For an authenticated visitor, copies the current contact's first and last name, email
        /// and local phone number into the form's text boxes by control id, and clears subject and
        /// message. Data.Utils.GetValue reads each dotted property path from the contact.
        /// </summary>
        protected void FillData()
        {
            if (Authenticated)
            {
                contact = CurrentContact;
                Extensions.SetValue("txtFirstName", this, Data.Utils.GetValue(contact, "Person.FirstName").ToString());
                Extensions.SetValue("txtLastName", this, Data.Utils.GetValue(contact, "Person.LastName").ToString());
                Extensions.SetValue("txtEmail", this, Data.Utils.GetValue(contact, "ContactEmail.Email.EmailAddres").ToString());
                Extensions.SetValue("txtPhone", this, Data.Utils.GetValue(contact, "ContactPhoneNumber.Phone.LocalNumber").ToString());
                Extensions.SetValue("txtSubject", this, string.Empty);
                Extensions.SetValue("txtMessage", this, string.Empty);
            }
        }

        /// <summary>
        /// The default empty string is written into ViewState on the first read; empty makes
        /// SaveContact use the site setting.
        /// </summary>
        public string SendAutoresponderFrom
        {
            get
            {
                if (ViewState["SendAutoresponderFrom"] == null) ViewState["SendAutoresponderFrom"] = string.Empty;
                return (string)ViewState["SendAutoresponderFrom"];
            }
            set { ViewState["SendAutoresponderFrom"] = value; }
        }

        /// <summary>
        /// The ViewState value wins, then the site setting, else an empty string. Only the exact
        /// value "No" turns send-to-friend off.
        /// </summary>
        public string ContactSendToFriendEnabled
        {
            get
            {
                if (ViewState["ContactSendToFriendEnabled"] != null)
                    return (string)ViewState["ContactSendToFriendEnabled"];
                
                else if (SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "ContactSendToFriendEnabled") != null)
                    return SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "ContactSendToFriendEnabled");
                else
                    return string.Empty;
            }
            set { ViewState["ContactSendToFriendEnabled"] = value; }
        }

        /// <summary>
        /// Like the other Is*Required flags, it stores the default false in ViewState on the first
        /// read; InitializeRequiredFields applies it to the required marker and validation.
        /// </summary>
        public bool IsPhoneRequired
        {
            get
            {
                if (ViewState["IsPhoneRequired"] == null) ViewState["IsPhoneRequired"] = false;
                return (bool)ViewState["IsPhoneRequired"];
            }
            set { ViewState["IsPhoneRequired"] = value; }
        }

        public virtual bool IsFirstNameRequired
        {
            get
            {
                if (ViewState["IsFirstNameRequired"] == null) ViewState["IsFirstNameRequired"] = false;
                return (bool)ViewState["IsFirstNameRequired"];
            }
            set { ViewState["IsFirstNameRequired"] = value; }
        }

        public virtual bool IsLastNameRequired
        {
            get
            {
                if (ViewState["IsLastNameRequired"] == null) ViewState["IsLastNameRequired"] = false;
                return (bool)ViewState["IsLastNameRequired"];
            }
            set { ViewState["IsLastNameRequired"] = value; }
        }

        public bool IsAddressRequired
        {
            get
            {
                if (ViewState["IsAddressRequired"] == null) ViewState["IsAddressRequired"] = false;
                return (bool)ViewState["IsAddressRequired"];
            }
            set { ViewState["IsAddressRequired"] = value; }
        }

        public bool IsCityRequired
        {
            get
            {
                if (ViewState["IsCityRequired"] == null) ViewState["IsCityRequired"] = false;
                return (bool)ViewState["IsCityRequired"];
            }
            set { ViewState["IsCityRequired"] = value; }
        }

        public bool IsZipRequired
        {
            get
            {
                if (ViewState["IsZipRequired"] == null) ViewState["IsZipRequired"] = false;
                return (bool)ViewState["IsZipRequired"];
            }
            set { ViewState["IsZipRequired"] = value; }
        }

        public bool IsSubjectRequired
        {
            get
            {
                if (ViewState["IsSubjectRequired"] == null) ViewState["IsSubjectRequired"] = false;
                return (bool)ViewState["IsSubjectRequired"];
            }
            set { ViewState["IsSubjectRequired"] = value; }
        }

        public bool IsPropertyInfoRequired
        {
            get
            {
                if (ViewState["IsPropertyInfoRequired"] == null) ViewState["IsPropertyInfoRequired"] = false;
                return (bool)ViewState["IsPropertyInfoRequired"];
            }
            set { ViewState["IsPropertyInfoRequired"] = value; }
        }

        /// <summary>
        /// Like the other Show*Field and Show* flags that default to false,
        /// InitializeRequiredFields uses it to show or hide the matching list item.
        /// </summary>
        public bool ShowAddressField
        {
            get
            {
                if (ViewState["ShowAddressField"] == null) ViewState["ShowAddressField"] = false;
                return (bool)ViewState["ShowAddressField"];
            }
            set { ViewState["ShowAddressField"] = value; }
        }

        public bool ShowZipField
        {
            get
            {
                if (ViewState["ShowZipField"] == null) ViewState["ShowZipField"] = false;
                return (bool)ViewState["ShowZipField"];
            }
            set { ViewState["ShowZipField"] = value; }
        }

        public bool ShowAreYou
        {
            get
            {
                if (ViewState["ShowAreYou"] == null) ViewState["ShowAreYou"] = false;
                return (bool)ViewState["ShowAreYou"];
            }
            set { ViewState["ShowAreYou"] = value; }
        }

        public bool ShowHowDidYouHearAboutUs
        {
            get
            {
                if (ViewState["ShowHowDidYouHearAboutUs"] == null) ViewState["ShowHowDidYouHearAboutUs"] = false;
                return (bool)ViewState["ShowHowDidYouHearAboutUs"];
            }
            set { ViewState["ShowHowDidYouHearAboutUs"] = value; }
        }
        /// <summary>
        /// This flag and the Show* flags below it, apart from DisplayTextboxWatermark, default to
        /// true, so those fields are visible unless turned off.
        /// </summary>
        public bool ShowSubject
        {
            get
            {
                if (ViewState["ShowSubject"] == null)
                {
                    ViewState["ShowSubject"] = true;
                }
                return (bool)ViewState["ShowSubject"];
            }
            set
            {
                ViewState["ShowSubject"] = value;
            }
        }

        public bool ShowFormTitle
        {
            get
            {
                if (ViewState["ShowFormTitle"] == null)
                {
                    ViewState["ShowFormTitle"] = true;
                }
                return (bool)ViewState["ShowFormTitle"];
            }
            set
            {
                ViewState["ShowFormTitle"] = value;
            }
        }

        public bool ShowMessage
        {
            get
            {
                if (ViewState["ShowMessage"] == null)
                {
                    ViewState["ShowMessage"] = true;
                }
                return (bool)ViewState["ShowMessage"];
            }
            set
            {
                ViewState["ShowMessage"] = value;
            }
        }
        public bool ShowFirstName
        {
            get
            {
                if (ViewState["ShowFirstName"] == null)
                {
                    ViewState["ShowFirstName"] = true;
                }
                return (bool)ViewState["ShowFirstName"];
            }
            set
            {
                ViewState["ShowFirstName"] = value;
            }
        }
        public bool ShowLastName
        {
            get
            {
                if (ViewState["ShowLastName"] == null) ViewState["ShowLastName"] = true;
                return (bool)ViewState["ShowLastName"];
            }
            set
            {
                ViewState["ShowLastName"] = value;
            }
        }
        public bool DisplayTextboxWatermark
        {
            get
            {
                if (ViewState["DisplayTextboxWatermark"] == null) ViewState["DisplayTextboxWatermark"] = false;
                return (bool)ViewState["DisplayTextboxWatermark"];
            }
            set      {     ViewState["DisplayTextboxWatermark"] = value; }
        }
        public bool ShowPhone
        {
            get
            {
                if (ViewState["ShowPhone"] == null)
                {
                    ViewState["ShowPhone"] = true;
                }
                return (bool)ViewState["ShowPhone"];
            }
            set
            {
                ViewState["ShowPhone"] = value;
            }
        }
        /// <summary>
        /// Worked out once and cached in ViewState. With no ListingId key the status is Received;
        /// with a numeric id it is that listing's status. A ListingId that is present is expected
        /// to parse as an int of an existing listing.
        /// </summary>
        protected ListingStatus Status
        {
            get
            {
                if (ViewState["Status"] == null)
                {
                    var listingId = GetValueByKey("ListingId");
                    if (!string.IsNullOrEmpty(listingId))
                    {
                        int id;
                        if (int.TryParse(listingId, out id))
                        {
                            var listing = Listing.GetByListingId(id);
                            ViewState["Status"] = listing.Status;
                        }
                    }
                    else ViewState["Status"] = ListingStatus.Received;
                }
                return (ListingStatus)ViewState["Status"];
            }
            set { ViewState["Status"] = value; }
        }
        /// <summary>
        /// Page type choice: the DetailsPageType key, parsed as a PageType name or number, wins.
        /// Otherwise Sold and Commercial statuses map to their own results pages, and any other
        /// status keeps the current page's type. That type's URL is used when the site has such a
        /// page, else the generic results page.
        /// </summary>
        protected string ResultsPageUrl
        {
            get
            {
                var resultPageType = CMS.Data.Entities.Page.GetPageById(RewriteUrlHelper.PageID).PageType;

                if (!string.IsNullOrEmpty(GetValueByKey("DetailsPageType")))
                {
                    resultPageType = (PageType)Enum.Parse(typeof(PageType), GetValueByKey("DetailsPageType"));
                }
                else
                {
                    switch (Status)
                    {
                        case ListingStatus.Sold:
                            resultPageType = PageType.SearchResultsSold;
                            break;
                        case ListingStatus.Commercial:
                            resultPageType = PageType.SearchResultsCommercial;
                            break;
                        default:
                            break;
                    }
                }

                var results = RewriteUrlHelper.ResultsPage();
                
                if(RewriteUrlHelper.HasPage(resultPageType)) results = RewriteUrlHelper.GetPage(resultPageType);

                return results;
            }
        }
        /// <summary>
        /// Same choice as ResultsPageUrl, but it starts from ListingDetails, maps Sold and
        /// Commercial to their own details pages, and falls back to the generic details page.
        /// SaveContact passes the result to ContactToSave.
        /// </summary>
        protected string DetailsPageUrl
        {
            get
            {
                var detailsPageType = PageType.ListingDetails;

                if (!string.IsNullOrEmpty(GetValueByKey("DetailsPageType")))
                {
                    detailsPageType =
                        (PageType) Enum.Parse(typeof (PageType), GetValueByKey("DetailsPageType"));
                }
                else
                {
                    switch (Status)
                    {
                        case ListingStatus.Sold:
                            detailsPageType = PageType.ListingDetailsSold;
                            break;
                        case ListingStatus.Commercial:
                            detailsPageType = PageType.ListingDetailsCommercial;
                            break;
                        default:
                            break;
                    }
                }

                var details = RewriteUrlHelper.DetailsPage();

                if (RewriteUrlHelper.HasPage(detailsPageType)) details = RewriteUrlHelper.GetPage(detailsPageType);

                return details;
            }
        }

        /// <summary>
        /// Shows or hides list items and required markers by control id, then sets
        /// RequireValidation on the callout text boxes and dropdowns that exist under this control;
        /// missing controls or controls of other types are skipped.
        /// </summary>
        protected virtual void InitializeRequiredFields()
        {
            Extensions.ShowHide("FormTitleH", this, ShowFormTitle);
            Extensions.ShowHide("liFirstName", this, ShowFirstName);
            Extensions.ShowHide("liLastName", this, ShowLastName);
            Extensions.ShowHide("liMessage", this, ShowMessage);
            Extensions.ShowHide("liSubject", this, ShowSubject);
            Extensions.ShowHide("liPhone", this, ShowPhone);
            Extensions.ShowHide("liZip", this, ShowZipField);
            Extensions.ShowHide("liAddress", this, ShowAddressField);
            Extensions.ShowHide("liAreYou", this, ShowAreYou);
            Extensions.ShowHide("liHear", this, ShowHowDidYouHearAboutUs);

            // The sp* controls are the required markers, so each one follows its Is*Required flag.
            Extensions.ShowHide("spAddress", this, IsAddressRequired);
            Extensions.ShowHide("spFirstName", this, IsFirstNameRequired);
            Extensions.ShowHide("spLastName", this, IsLastNameRequired);
            Extensions.ShowHide("spPhone", this, IsPhoneRequired);
            Extensions.ShowHide("spSubject", this, IsSubjectRequired);
            
            var txtAddress = FindControl("txtAddress");
            if (txtAddress != null && txtAddress is RequiredTextBoxCallout)
                ((RequiredTextBoxCallout) txtAddress).RequireValidation = IsAddressRequired;

            var txtCity = FindControl("txtCity");
            if (txtCity != null && txtCity is RequiredTextBoxCallout)
                ((RequiredTextBoxCallout) txtCity).RequireValidation = IsCityRequired;

            var txtZipcode = FindControl("txtZip");
            if (txtZipcode != null && txtZipcode is RequiredTextBoxCallout)
                ((RequiredTextBoxCallout) txtZipcode).RequireValidation = IsZipRequired;

            var txtPhone = FindControl("txtPhone");
            if (txtPhone != null && txtPhone is RequiredTextBoxCallout)
                ((RequiredTextBoxCallout) txtPhone).RequireValidation = IsPhoneRequired;
            
            var txtFirstName = FindControl("txtFirstName");
            if (txtFirstName != null && txtFirstName is RequiredTextBoxCallout)
                ((RequiredTextBoxCallout)txtFirstName).RequireValidation = IsFirstNameRequired;

            var txtLastName = FindControl("txtLastName");
            if (txtLastName != null && txtLastName is RequiredTextBoxCallout)
                ((RequiredTextBoxCallout) txtLastName).RequireValidation = IsLastNameRequired;

            var txtSubject = FindControl("txtSubject");
            if (txtSubject != null && txtSubject is RequiredTextBoxCallout)
                ((RequiredTextBoxCallout)txtSubject).RequireValidation = IsSubjectRequired;


            // Property-info controls are touched only when the flag is true, so they are set to
            // true here and left as they were otherwise.
            if (IsPropertyInfoRequired)
            {                
                var txtBeds = FindControl("txtNumberOfBeds");
                if (txtBeds != null && txtBeds is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout) txtBeds).RequireValidation = IsPropertyInfoRequired;

                var txtBaths = FindControl("txtNumberOfBaths");
                if (txtBaths != null && txtBaths is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout) txtBaths).RequireValidation = IsPropertyInfoRequired;

                var txtSq = FindControl("txtSqft");
                if (txtSq != null && txtSq is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout) txtSq).RequireValidation = IsPropertyInfoRequired;

                var txtLot = FindControl("txtLotSize");
                if (txtLot != null && txtLot is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout) txtLot).RequireValidation = IsPropertyInfoRequired;

                var txtAmount = FindControl("txtBasement");
                if (txtAmount != null && txtAmount is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout) txtAmount).RequireValidation = IsPropertyInfoRequired;
                
                var txtPark = FindControl("txtParking");
                if (txtPark != null && txtPark is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout)txtPark).RequireValidation = IsPropertyInfoRequired;
                
                var ddlProperty = FindControl("ddlPropertyType");
                if (ddlProperty != null && ddlProperty is RequiredDropdownCallout)
                    ((RequiredDropdownCallout)ddlProperty).RequireValidation = IsPropertyInfoRequired;
                
                var ddlCona = FindControl("ddlCondition");
                if (ddlCona != null && ddlCona is RequiredDropdownCallout)
                    ((RequiredDropdownCallout)ddlCona).RequireValidation = IsPropertyInfoRequired;

                var txtPropertyAddress = FindControl("txtPropertyAddress");
                if (txtPropertyAddress != null && txtPropertyAddress is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout)txtPropertyAddress).RequireValidation = IsPropertyInfoRequired;

                var txtCit = FindControl("txtPropertyCity");
                if (txtCit != null && txtCit is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout)txtCit).RequireValidation = IsPropertyInfoRequired;
                
                var txtSta = FindControl("txtState");
                if (txtSta != null && txtSta is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout)txtSta).RequireValidation = IsPropertyInfoRequired;
                
                var txtZip = FindControl("txtPropertyZipcode");
                if (txtZip != null && txtZip is RequiredTextBoxCallout)
                    ((RequiredTextBoxCallout)txtZip).RequireValidation = IsPropertyInfoRequired;
                
            }
        }
        #endregion
    }
}
