/*
 * Sends one site's contact activity to the Follow Up Boss REST API and reads people and users back
 * from it. The constructor loads that site's settings once: API key, enabled flag, agent
 * requirement and default agent name. Every public operation checks Enabled before touching the
 * network. URLs are built from the base URL, the subclass's Version segment and a resource path.
 * All HTTP traffic goes through SubmitRequest, which picks GET, POST or PUT and turns failures
 * into an empty string. Updates and notes first find the remote person by email through
 * GetPeoples, then write against that person's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public abstract class FollowUpBossService : IFollowUpBossService
    {
        /// <summary>
        /// These are the resource path segments placed after the version in each URL; for example,
        /// "events" gives {BaseUrl}/v1/events for the V1 subclass.
        /// </summary>
        const string RESOURCE_PEOPLE = "people";
        const string RESOURCE_EVENTS = "events";
        const string RESOURCE_NOTES = "notes";
        const string RESOURCE_TASKS = "tasks";
        const string RESOURCE_CALLS = "calls";
        const string RESOURCE_USERS = "users";
        const string RESOURCE_SMARTLISTS = "smartLists";
        const string RESOURCE_TEMPLATES = "templates";
        const string RESOURCE_EMEVENTS = "emEvents";
        const string RESOURCE_ACTIONPLANS = "actionPlans";
        const string RESOURCE_ACTIONPLANSPEOPLE = "actionPlansPeople";

        /// <summary>
        /// Supplied by each subclass and inserted between BaseUrl and the resource path in every
        /// request URL.
        /// </summary>
        protected abstract string Version { get; }

        /// <summary>
        /// Read from the FollowUpBossUrl app setting on every access, falling back to the public
        /// API host when that setting is null. It is virtual so a subclass can return another base.
        /// </summary>
        protected virtual string BaseUrl { get { return System.Configuration.ConfigurationManager.AppSettings["FollowUpBossUrl"] ?? "https://api.followupboss.com"; } }

        /// <summary>
        /// SubmitRequest sends this as the user name of the request credentials, with an empty
        /// password.
        /// </summary>
        public string ApiKey { get; private set; }

        /// <summary>
        /// Gates all remote work. When false, the public methods only log, and the lookups return
        /// empty lists or null.
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// When true, SubmitEvent, UpdatePeople and AddNote return early for a contact whose
        /// Person.AssignedTo is null or empty.
        /// </summary>
        public bool RequireAssignedAgent { get; private set; }

        /// <summary>
        /// GetUser matches user names against this as a last resort, after the name and email
        /// filters fail to leave exactly one user.
        /// </summary>
        private string DefaultAgentName { get; set; }

        List<Setting> SiteSettings { get; set; }

        Site CurrentSite { get; set; }

      /// <summary>
      /// Loads settings for the given site, or for RewriteUrlHelper.SiteID when none is passed. Any
      /// exception while loading is swallowed, so the reads below run with whatever had been
      /// assigned before the failure.
      /// </summary>
      protected FollowUpBossService(int? siteId = null)
        {
            try
            {
                if (siteId.HasValue)
                {
                    SiteSettings = Setting.SiteSettings(siteId.Value);
                    CurrentSite = Site.GetSiteById(siteId.Value);
                }
                else
                {
                    SiteSettings = Setting.SiteSettings(RewriteUrlHelper.SiteID);
                    CurrentSite = Site.GetSiteById(RewriteUrlHelper.SiteID);
                }
            }
            catch
            {
            }

            ApiKey = SiteSettings.Key("FollowUpBoss.ApiKey");

            // Only the exact, case-sensitive string "True" turns the flag on; any other value,
            // such as "true" or "1", leaves it false.
            RequireAssignedAgent = "True".Equals(SiteSettings.Key("FollowUpBoss.RequireAssignedAgent"));

            Enabled = "True".Equals(SiteSettings.Key("FollowUpBoss.Enabled"));

            DefaultAgentName = SiteSettings.Key("FollowUpBoss.DefaultAgentName");
        }

        /// <summary>
        /// Posts the event described by value to the events resource, using value.ToString() as the
        /// request body. If that string were empty, SubmitRequest would issue a GET instead of a
        /// POST. The response is only logged, and SubmitRequest catches request errors, so nothing
        /// reports failure to the caller.
        /// </summary>
        public virtual void SubmitEvent(FollowUpBoss value)
        {
            ObjectDumper.Debug($@"FollowUpBossService.SubmitEvent
                FollowUpBossService.Enabled: {Enabled}
                FUB.Value: {value}
                ");

            if (Enabled)
            {
                // Person is read only when the requirement is on, because && short-circuits. When
                // it is on, value.Person must be non-null.
                if (RequireAssignedAgent && string.IsNullOrEmpty(value.Person.AssignedTo))
                    return;

                var submitUrl = $@"{BaseUrl}/{this.Version}/{RESOURCE_EVENTS}";

                var response = string.Empty;

                var message = value.ToString();

                response = SubmitRequest(submitUrl, message, false);

                ObjectDumper.Debug($@"FollowUpBossService.SubmitEvent
                FollowUpBossService.Enabled: {Enabled}
                FollowUpBossService.SubmitUrl: {submitUrl}
                FollowUpBossService.Message: {message}
                FollowUpBossService.Response: {response}
                ");
            }
        }

        /// <summary>
        /// Copies the agent assignment from value onto the matching remote person, found by the
        /// first email address. If no person matches, nothing is sent. The PUT body comes from a
        /// new FollowUpBossPerson whose only assigned field is AssignedTo.
        /// </summary>
        public virtual void UpdatePeople(FollowUpBoss value)
        {
            ObjectDumper.Debug($@"FollowUpBossService.UpdatePeople
                FollowUpBossService.Enabled: {Enabled}
                FUB.Value: {value}
                ");

            if (Enabled)
            {
                if (RequireAssignedAgent && string.IsNullOrEmpty(value.Person.AssignedTo))
                    return;

                // Emails must be non-null with at least one entry, since index 0 is read
                // unconditionally. When several people share the address, only the first result is
                // used.
                var existingPerson = GetPeoples(value.Person.Emails[0].Value).FirstOrDefault();
                if (existingPerson != null)
                {
                    var submitUrl = $@"{BaseUrl}/{this.Version}/{RESOURCE_PEOPLE}/{existingPerson.Id}";

                    var person = new FollowUpBossPerson
                    {
                        AssignedTo = value.Person.AssignedTo
                    };

                    var response = string.Empty;

                    var message = person.ToString();

                    response = SubmitRequest(submitUrl, message, true);

                    ObjectDumper.Debug($@"FollowUpBossService.UpdatePeople
                        FollowUpBossService.Enabled: {Enabled}
                        FollowUpBossService.SubmitUrl: {submitUrl}
                        FollowUpBossService.Message: {message}
                        FollowUpBossService.Response: {response}
                        FollowUpBossService.PeopleId: {existingPerson.Id}
                        ");
                }
            }
        }

        /// <summary>
        /// Rewrites the tag list of the person found by email. The new list is the existing tags
        /// minus tagsToRemove, minus any already in tags, followed by tags. Example: existing [a,
        /// b, c], tagsToRemove [b] and tags [c, d] give [a, c], then [a], then [a, c, d]. Both
        /// lists must be non-null, and tags are matched exactly and case-sensitively.
        /// </summary>
        public virtual void UpdateTags(string email, List<string> tags, List<string> tagsToRemove)
        {
            ObjectDumper.Debug($@"FollowUpBossService.UpdateTags
                FollowUpBossService.Enabled: {Enabled}
                FUB.Value: {email}
                ");

            if (Enabled)
            {
                if (string.IsNullOrEmpty(email))
                    return;

                var existingPerson = GetPeoples(email).FirstOrDefault();
                if (existingPerson != null)
                {
                    var existingTags = existingPerson.Tags.Where(tag => !tagsToRemove.Any(tr => tr == tag)).ToList();
                    // Dropping tags that are about to be appended keeps them from appearing twice.
                    // Duplicates inside tags itself are still sent as given.
                    existingTags = existingTags.Where(tag => !tags.Any(tr => tr == tag)).ToList();
                    existingTags.AddRange(tags);

                    var submitUrl = $@"{BaseUrl}/{this.Version}/{RESOURCE_PEOPLE}/{existingPerson.Id}";

                    var person = new FollowUpBossPerson
                    {
                        Tags = existingTags
                    };

                    var response = string.Empty;

                    var message = person.ToString();

                    response = SubmitRequest(submitUrl, message, true);

                    ObjectDumper.Debug($@"FollowUpBossService.UpdateTags
                        FollowUpBossService.Enabled: {Enabled}
                        FollowUpBossService.SubmitUrl: {submitUrl}
                        FollowUpBossService.Message: {message}
                        FollowUpBossService.Response: {response}
                        FollowUpBossService.PeopleId: {existingPerson.Id}
                        ");
                }
            }
        }

        /// <summary>
        /// Performs one HTTP call: a GET when message is null or empty, a POST of message when put
        /// is false, and otherwise a PUT of message's UTF-8 bytes. Any exception is logged with the
        /// message and swallowed. Callers therefore get an empty string both for a failed call and
        /// for an empty body, and they treat that as no data.
        /// </summary>
        private string SubmitRequest(string submitUrl, string message = null, bool put = false)
        {
            var response = string.Empty;

            using (var client = new WebClient())
            {
                client.Headers.Add("User-Agent", "elreRel-FollowUpBossService-SubmitRequest");
                client.Headers[HttpRequestHeader.ContentType] = "application/json";

                client.UseDefaultCredentials = false;
                // The API key is the user name and the password is empty.
                client.Credentials = new NetworkCredential(ApiKey, "");
                try
                {
                    if (string.IsNullOrEmpty(message))
                    {
                        response = client.DownloadString(submitUrl);
                    }
                    else
                    {
                        if (!put)
                        {
                            // In this branch UTF-8 applies both to the uploaded string and to
                            // decoding the response.
                            client.Encoding = Encoding.UTF8;
                            response = client.UploadString(submitUrl, message);
                        }
                        else
                        {
                            var json = Encoding.UTF8.GetBytes(message);

                            var responseArray = client.UploadData(submitUrl, "PUT", json);

                            // The response bytes are decoded with whatever client.Encoding holds,
                            // since this branch leaves it unchanged.
                            response = client.Encoding.GetString(responseArray);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error(message, ex);
                }
            }

            return response;
        }

        /// <summary>
        /// Factory for a site's service, with the site defaulting to RewriteUrlHelper.SiteID. The
        /// FollowUpBoss.Version setting is read, but the switch does nothing for "v1" and has no
        /// other case, so every setting value yields a FollowUpBossServiceV1.
        /// </summary>
        public static IFollowUpBossService Create(int? siteId = null)
        {
            var followUpBossVersion = "v1";

            if (siteId == null)
                siteId = RewriteUrlHelper.SiteID;

            followUpBossVersion = Setting.SiteSettings(siteId.Value).Key("FollowUpBoss.Version");
            var followUpBoss = new FollowUpBossServiceV1(siteId.Value);
            switch (followUpBossVersion)
            {
                case "v1":
                    break;
            }

            return followUpBoss;
        }

        private T Deserialize<T>(string message)
        {
            return JsonConvert.DeserializeObject<T>(message);
        }

        /// <summary>
        /// Searches people by email through the query string, escaping the address and treating
        /// null as empty. It returns an empty list when the service is disabled or SubmitRequest
        /// yields an empty string; otherwise it returns the response's "people" array.
        /// </summary>
        private List<FollowUpBossPerson> GetPeoples(string emailAddress)
        {
            var response = string.Empty;

            ObjectDumper.Debug($@"FollowUpBossService.GetPeoples
                FollowUpBossService.Enabled: {Enabled}
                FUB.emailAddress: {emailAddress}
                ");

            if (Enabled)
            {
                var submitUrl = $@"{BaseUrl}/{this.Version}/{RESOURCE_PEOPLE}?email={Uri.EscapeDataString(emailAddress ?? string.Empty)}";

                response = SubmitRequest(submitUrl);

                ObjectDumper.Debug($@"FollowUpBossService.GetPeoples
                FollowUpBossService.Enabled: {Enabled}
                FollowUpBossService.SubmitUrl: {submitUrl}
                FollowUpBossService.Message: {string.Empty}
                FollowUpBossService.Response: {response}
                ");
            }

            return string.IsNullOrEmpty(response) ? new List<FollowUpBossPerson>() : this.Deserialize<FollowUpBossPersonList>(response).Collection;
        }

        /// <summary>
        /// Fetches users in a single request with limit=100. The metadata offset and total are not
        /// used to ask for further pages. A disabled service or failed call gives an empty list.
        /// </summary>
        public List<FollowUpBossUser> GetUsers()
        {
            var response = string.Empty;

            ObjectDumper.Debug($@"FollowUpBossService.GetUsers
                FollowUpBossService.Enabled: {Enabled}
                ");

            if (Enabled)
            {
                var submitUrl = $@"{BaseUrl}/{this.Version}/{RESOURCE_USERS}?limit=100";

                response = SubmitRequest(submitUrl);

                ObjectDumper.Debug($@"FollowUpBossService.GetUsers
                FollowUpBossService.Enabled: {Enabled}
                FollowUpBossService.SubmitUrl: {submitUrl}
                FollowUpBossService.Message: {string.Empty}
                FollowUpBossService.Response: {response}
                ");
            }

            return string.IsNullOrEmpty(response) ? new List<FollowUpBossUser>() : this.Deserialize<FollowUpBossUsersList>(response).Collection;
        }

        /// <summary>
        /// Picks one user by cascading filters over GetUsers. It starts with all users, and a
        /// non-empty name narrows them to exact name matches. If that leaves other than one user
        /// and emailAddress is non-empty, it filters by exact email, and then, if still not one, by
        /// DefaultAgentName. The first remaining user, or null, is returned. Example: name and
        /// email match nobody and the default name matches one user, so that user is returned. With
        /// both arguments empty, the first of all users comes back.
        /// </summary>
        public FollowUpBossUser GetUser(string emailAddress, string name)
        {
            FollowUpBossUser user = null;
            ObjectDumper.Debug($@"FollowUpBossService.GetUser
                FollowUpBossService.Enabled: {Enabled}
                FollowUpBossService.EmailAddress: {emailAddress}
                FollowUpBossService.Name: {name}
                ");

            if (Enabled)
            {
                var users = GetUsers();

                var result = users.ToList();

                ObjectDumper.Debug($@"FollowUpBossService.GetUser
                FollowUpBossService.Enabled: {Enabled}
                FollowUpBossService.EmailAddress: {emailAddress}
                FollowUpBossService.Name: {name}
                FollowUpBossService.Found: {result.Count == 1}
                ");

                if (!string.IsNullOrEmpty(name))
                {
                    result = users.Where(u => u.Name.Equals(name)).ToList();
                    ObjectDumper.Debug($@"FollowUpBossService.GetUser
                        FollowUpBossService.Enabled: {Enabled}
                        FollowUpBossService.EmailAddress: {emailAddress}
                        FollowUpBossService.Name!: {name}
                        FollowUpBossService.Found: {result.Count == 1}
                        ");
                }

                // The default-agent fallback sits inside the email branch, so it runs only when an
                // email address was given.
                if (result.Count != 1)
                {
                    if (!string.IsNullOrEmpty(emailAddress))
                    {
                        result = users.Where(u => u.Email.Equals(emailAddress)).ToList();
                        ObjectDumper.Debug($@"FollowUpBossService.GetUser
                        FollowUpBossService.Enabled: {Enabled}
                        FollowUpBossService.EmailAddress!: {emailAddress}
                        FollowUpBossService.Name: {name}
                        FollowUpBossService.Found: {result.Count == 1}
                        ");

                        if (result.Count != 1)
                        {
                            result = users.Where(u => u.Name.Equals(DefaultAgentName)).ToList();
                            ObjectDumper.Debug($@"FollowUpBossService.GetUser
                                FollowUpBossService.Enabled: {Enabled}
                                FollowUpBossService.EmailAddress: {emailAddress}
                                FollowUpBossService.DefaultName!: {DefaultAgentName}
                                FollowUpBossService.Found: {result.Count == 1}
                                ");
                        }
                    }
                }

                user = result.FirstOrDefault();
            }

            return user;
        }

        /// <summary>
        /// Attaches a note to the remote person found by value's first email. Nothing is sent when
        /// the agent requirement fails or no person matches. SubmitRequest receives a non-empty
        /// body with put false, so the note is POSTed to the notes resource.
        /// </summary>
        public void AddNote(FollowUpBoss value, string subject, string body, bool isHtml)
        {
            ObjectDumper.Debug($@"FollowUpBossService.AddNote
                FollowUpBossService.Enabled: {Enabled}
                FUB.Value: {value},
                FUB.subject: {subject},
                FUB.body: {body},
                FUB.isHtml: {isHtml}
                ");

            if (Enabled)
            {
                if (RequireAssignedAgent && string.IsNullOrEmpty(value.Person.AssignedTo))
                    return;

                var existingPerson = GetPeoples(value.Person.Emails[0].Value).FirstOrDefault();
                if (existingPerson != null)
                {
                    var submitUrl = $@"{BaseUrl}/{this.Version}/{RESOURCE_NOTES}";

                    var note = new FollowUpBossNote
                    {
                        PersonId = existingPerson.Id,
                        Body = body,
                        Subject = subject,
                        IsHtml = isHtml
                    };

                    var response = string.Empty;

                    var message = note.ToString();

                    response = SubmitRequest(submitUrl, message);

                    ObjectDumper.Debug($@"FollowUpBossService.AddNote
                        FollowUpBossService.Enabled: {Enabled}
                        FollowUpBossService.SubmitUrl: {submitUrl}
                        FollowUpBossService.Message: {message}
                        FollowUpBossService.Response: {response}
                        FollowUpBossService.PeopleId: {existingPerson.Id}
                        ");
                }
            }
        }
    }
}
