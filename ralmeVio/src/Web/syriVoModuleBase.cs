/*
 * Base user control that gives modules shared page state: a section id, composite script
 * registration, optional debug logging and the logged-in contact. Agent-subsite handling depends
 * on the site's EnableAgentCustomPOC setting. When that setting is on, IsAgentSubsite and
 * CustomAgentPOC can come from ViewState or the query string. IsAgentSubsite then picks between
 * the plain and Location variants of each account page type. Most values live in ViewState, so a
 * setter call or the first computed value persists across postbacks. A user counts as
 * authenticated only if the identity name holds myaccount plus a contact id that resolves to an
 * existing Contact.
 */
#region

using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using ralmeVio.CMS;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

#endregion

namespace ralmeVio.Web
{
    public class syriVoModuleBase : UserControl
    {
        /// <summary>
        /// Set when the control instance is constructed.
        /// </summary>
        protected DateTime startDate = DateTime.Now;

        protected ScriptManager ToolkitScriptManager
        {
            get
            {
                // Null when the page has no ScriptManager, and AddCompositeScript checks for that.
                return ScriptManager.GetCurrent(Page);
            }
        }

        public int SectionId
        {
            get
            {
                // Defaults to 0 when nothing is stored in ViewState.
                if (ViewState["SectionId"] != null)
                    return (int)ViewState["SectionId"];
                else
                    return 0;
            }
            set { ViewState["SectionId"] = value; }
        }

        /// <summary>
        /// Adds a script by name to the ScriptManager's composite script. The add is skipped if a
        /// script with the same name is already listed, using a case-sensitive comparison. Without
        /// a ScriptManager the method does nothing.
        /// </summary>
        public void AddCompositeScript(string name)
        {
            ScriptReference scriptRef = new ScriptReference();
            scriptRef.Name = name;
            if (ToolkitScriptManager != null)
            {
                if (!ToolkitScriptManager.CompositeScript.Scripts.Any(sref => sref.Name.Equals(name)))
                    ToolkitScriptManager.CompositeScript.Scripts.Add(scriptRef);
            }
        }


        protected void Log(string message)
        {
            // Writes to the debug dump only while SaveLoadingTime is on.
            if (SaveLoadingTime)
                ObjectDumper.Debug(message);
        }


        /// <summary>
        /// Per-instance store for CurrentContact. It stays null while the lookup finds nothing, so
        /// a miss is looked up again on the next read.
        /// </summary>
        private Contact currentContact = null;


        public static bool SaveLoadingTime
        {
            // Any non-empty SaveLoadingTime app setting turns this on, even a value such as false.
            get { return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["SaveLoadingTime"]); }
        }

        /// <summary>
        /// Returns false whenever EnableAgentCustomPOC is off, even if a value was set. When it is
        /// on, a ViewState value wins, and the query string is read only if none is stored; the
        /// query value is not written back.
        /// </summary>
        protected virtual bool IsAgentSubsite
        {
            get
            {
                var result = false;

                if (EnableAgentCustomPOC)
                {
                    if (ViewState["IsAgentSubsite"] != null)
                        result = (bool)ViewState["IsAgentSubsite"];
                    else
                    {
                        // A value such as True parses to true. An unparsable value leaves result
                        // false, because TryParse resets it on failure.
                        if (!String.IsNullOrEmpty(Request.QueryString["IsAgentSubsite"]))
                            bool.TryParse(Request.QueryString["IsAgentSubsite"], out result);
                    }
                }

                return result;
            }
            set
            {
                this.ViewState["IsAgentSubsite"] = value;
            }
        }

        /// <summary>
        /// Reads the site setting once and keeps the answer in ViewState. A missing or unparsable
        /// setting, such as yes, is stored as false so that later reads skip the settings lookup.
        /// </summary>
        protected virtual bool EnableAgentCustomPOC
        {
            get
            {
                if (ViewState["EnableAgentCustomPOC"] == null)
                {
                    var result = false;
                    var agentCustomPOC = CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("EnableAgentCustomPOC");

                    if (!String.IsNullOrEmpty(agentCustomPOC) && bool.TryParse(agentCustomPOC, out result))
                    {
                        this.ViewState["EnableAgentCustomPOC"] = result;
                    }                

                }
                // This also covers the TryParse failure path, since the block above stores a value
                // only on success.
                if (ViewState["EnableAgentCustomPOC"] == null)
                    this.ViewState["EnableAgentCustomPOC"]= false;
                return (bool) this.ViewState["EnableAgentCustomPOC"];
            }
            set
            {
                this.ViewState["EnableAgentCustomPOC"] = value;
            }
        }

        /// <summary>
        /// Follows the same gating and order as IsAgentSubsite. For example, ?CustomAgentPOC=42
        /// gives 42, while ?CustomAgentPOC=abc or a disabled setting gives 0.
        /// </summary>
        protected virtual int CustomAgentPOC
        {
            get
            {
                var result = 0;

                if (EnableAgentCustomPOC)
                {
                    // Uses int.Parse on the stored value's text, so a stored value that is not an
                    // integer throws here.
                    if (ViewState["CustomAgentPOC"] != null)
                        result = int.Parse(ViewState["CustomAgentPOC"].ToString());
                    else
                    {
                        if (!String.IsNullOrEmpty(Request.QueryString["CustomAgentPOC"]))
                            int.TryParse(Request.QueryString["CustomAgentPOC"], out result);
                    }
                }

                return result;
            }
            set { this.ViewState["CustomAgentPOC"] = value; }        
        }

        /// <summary>
        /// Looks up a public property of the runtime type by name through reflection and converts
        /// its ToString text to T. An unknown name returns default(T). So does any exception from
        /// reading or converting, including a null property value failing at ToString.
        /// </summary>
        protected T GetProperty<T>(string propertyName)
        {
            var info = GetType().GetProperty(propertyName);
            if (info != null)
            {
                try
                {
                    return Converter.ConvertData<T>(info.GetValue(this).ToString());
                }
                catch
                {
                    return default(T);
                }
            }
            else
                return default(T);
        }

        protected virtual PageType SignUpPage
        {
            get
            {
                // Chosen on first read from IsAgentSubsite and then fixed in ViewState, so a later
                // change to IsAgentSubsite leaves it unchanged unless the setter is used. The
                // page-type properties below follow the same pattern, each with its own key.
                if (ViewState["PageType.SignUp"] == null)
                    ViewState["PageType.SignUp"] = IsAgentSubsite ? PageType.ContactSignUpLocation : PageType.ContactSignUp;
                    
                return (PageType)ViewState["PageType.SignUp"];
            }

            set { ViewState["PageType.SignUp"] = value; }
        }

        protected virtual PageType RegistrationPage
        {
            get
            {
                // Gives CustomerRegistrationLocation when IsAgentSubsite was true at first read.
                if (ViewState["PageType.Registration"] == null)
                    ViewState["PageType.Registration"] = IsAgentSubsite ? PageType.CustomerRegistrationLocation : PageType.CustomerRegistration;

                return (PageType)ViewState["PageType.Registration"];
            }

            set { ViewState["PageType.Registration"] = value; }
        }

        protected virtual PageType AccountHomePage
        {
            get
            {
                if (ViewState["PageType.AccountHome"] == null)
                    ViewState["PageType.AccountHome"] = IsAgentSubsite ? PageType.AccountLocation : PageType.Account;

                return (PageType)ViewState["PageType.AccountHome"];
            }

            set { ViewState["PageType.AccountHome"] = value; }
        }

        protected virtual PageType ListingsPage
        {
            get
            {
                // Like the others, the Location variant is fixed once stored.
                if (ViewState["PageType.Listings"] == null)
                    ViewState["PageType.Listings"] = IsAgentSubsite ? PageType.AccountListingsLocation : PageType.AccountListings;

                return (PageType)ViewState["PageType.Listings"];
            }

            set { ViewState["PageType.Listings"] = value; }
        }

        protected virtual PageType SearchesPage
        {
            get
            {
                if (ViewState["PageType.Searches"] == null)
                    ViewState["PageType.Searches"] = IsAgentSubsite ? PageType.AccountSearchesLocation : PageType.AccountSearches;

                return (PageType)ViewState["PageType.Searches"];
            }

            set { ViewState["PageType.Searches"] = value; }
        }

        protected virtual PageType BuyersCriteriaEditPage
        {
            get
            {
                if (ViewState["PageType.BuyersCriteriaEdit"] == null)
                    ViewState["PageType.BuyersCriteriaEdit"] = IsAgentSubsite ? PageType.BuyersCriteriaEditLocation : PageType.BuyersCriteriaEdit;

                return (PageType)ViewState["PageType.BuyersCriteriaEdit"];
            }

            set { ViewState["PageType.BuyersCriteriaEdit"] = value; }
        }

        protected virtual PageType PreferencesPage
        {
            get
            {
                if (ViewState["PageType.Preferences"] == null)
                    ViewState["PageType.Preferences"] = IsAgentSubsite ? PageType.AccountPreferencesLocation : PageType.AccountPreferences;

                return (PageType)ViewState["PageType.Preferences"];
            }

            set { ViewState["PageType.Preferences"] = value; }
        }

        protected virtual PageType DreamHomePage
        {
            get
            {
                if (ViewState["PageType.DreamHome"] == null)
                    ViewState["PageType.DreamHome"] = IsAgentSubsite ? PageType.DreamHomeLocation : PageType.DreamHome;

                return (PageType)ViewState["PageType.DreamHome"];
            }

            set { ViewState["PageType.DreamHome"] = value; }
        }

        protected virtual PageType AgentPicksPage
        {
            get
            {
                if (ViewState["PageType.AgentPicks"] == null)
                    ViewState["PageType.AgentPicks"] = IsAgentSubsite ? PageType.AccountAgentPicksLocation : PageType.AccountAgentPicks;

                return (PageType)ViewState["PageType.AgentPicks"];
            }

            set { ViewState["PageType.AgentPicks"] = value; }
        }

        protected virtual PageType NotificationsPage
        {
            get
            {
                // The last of the page types chosen this way.
                if (ViewState["PageType.Notifications"] == null)
                    ViewState["PageType.Notifications"] = IsAgentSubsite ? PageType.AccountNotificationsLocation : PageType.AccountNotifications;

                return (PageType)ViewState["PageType.Notifications"];
            }

            set { ViewState["PageType.Notifications"] = value; }
        }

        private bool IsValidRequest
        {
            // True only when the identity name contains myaccount. Any null along the chain yields
            // false.
            get { return HttpContext.Current?.User?.Identity?.Name?.Contains("myaccount") == true; }
        }

        protected bool Authenticated
        {
            get
            {
                // All four checks must pass: a current user, an authenticated identity, a name
                // accepted by IsValidRequest, and then a CurrentContact that is found.
                if (HttpContext.Current?.User == null || !(HttpContext.Current?.User?.Identity?.IsAuthenticated == true) || !IsValidRequest) return false;
                return CurrentContact != null; // if user was deleted or changed from contact to inactive account then return false
            }
        }

        protected Contact CurrentContact
        {
            get
            {
                if (currentContact == null)
                {
                    int contactId;
                    // Strips myaccount and parses what is left, so myaccount123 becomes contact id
                    // 123. A name with any other leftover text fails TryParse and leaves the
                    // contact null.
                    if (IsValidRequest && int.TryParse(HttpContext.Current?.User?.Identity?.Name?.Replace("myaccount", ""), out contactId))
                        currentContact = Contact.GetContactById(contactId);
                }

                return currentContact;
            }
        }

        
    }
}
