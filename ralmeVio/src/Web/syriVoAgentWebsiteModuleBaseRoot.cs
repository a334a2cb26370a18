/*
 * Gives agent website modules a shared base. OnInit creates a per-request cache manager and
 * Page_Load then calls the virtual LoadPage, so subclasses do their work in LoadPage once the
 * cache exists. CurrentAgent builds a search criterion from CustomAgentPOC, asks Member.List for
 * matching members and hands the first one, or a placeholder, to the cache manager under a key
 * made from SiteAliasId. SiteAliasId comes from the query string. CustomAgentPOC comes from
 * ViewState or, failing that, the query string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web.CacheManager;
using Newtonsoft.Json.Linq;

namespace ralmeVio.Web
{
    public class syriVoAgentWebsiteModuleBaseRoot : UserControl, IFormTitles
    {
        /// <summary>
        /// Placeholder 0 is the site alias id and 1 is a per-property name. With alias 42 and
        /// "CurrentAgent" the key is
        /// "AgentWebsite-CacheKey-SiteAliasId:42-PrivateCacheKey:CurrentAgent;", so each alias gets
        /// its own keys.
        /// </summary>
        protected const string CACHE_KEY_FORMAT = "AgentWebsite-CacheKey-SiteAliasId:{0}-PrivateCacheKey:{1};";
        /// <summary>
        /// Set in OnInit, so reading CurrentAgent before then finds it unset.
        /// </summary>
        protected ICacheManager _cacheManager;
        int siteAliasId = 0;
        protected int SiteAliasId
        {
            get
            {
                // 0 doubles as "not parsed yet", so a missing, non-numeric or zero query value is
                // parsed again on every read. TryParse leaves 0 on failure.
                if (siteAliasId == 0)
                {
                    int.TryParse(Request.QueryString["CurrentSiteAliasId"], out siteAliasId);
                }

                return siteAliasId;
            }
        }

        public string FormTitle
        {
            get { return ViewState["FormTitle"] != null ? (string)ViewState["FormTitle"] : null; }
            set { ViewState["FormTitle"] = value; }
        }

        public int CustomAgentPOC
        {
            get
            {
                int agentAddress = 0;
                // A stored value wins over the query string and is read back through its string
                // form. After the setter runs, later reads ignore the query string.
                if (ViewState["CustomAgentPOC"] != null)
                    agentAddress = int.Parse(ViewState["CustomAgentPOC"].ToString());
                else
                {
                    // With neither source, or with a non-numeric query value, the result is 0.
                    if (!string.IsNullOrEmpty(Request.QueryString["CustomAgentPOC"]))
                        int.TryParse(Request.QueryString["CustomAgentPOC"],out agentAddress);
                }
                return agentAddress;
            }
            set { ViewState["CustomAgentPOC"] = value; }
        }
        private List<Criteria> SearchCriteria
        {
            get
            {
                var criteria = new List<Criteria>();
                Criteria c = new Criteria();
                CriteriaStruct _cStruct = CriteriaDictionary.GetCriteriaStruct("AgentPageAgentId");

                // When the lookup returns a default struct, no criterion is built and the list
                // comes back empty. Otherwise the list holds one criterion on CustomAgentPOC,
                // using the struct's own operand.
                if (!_cStruct.Equals(new CriteriaStruct()))
                {
                    c.ObjectKey = _cStruct;
                    c.Value = CustomAgentPOC;
                }
                else
                    c = null;

                if (c != null)
                {
                    c.Operand = _cStruct.Operand;

                    criteria.Add(c);
                }
                return criteria;
            }
        }
        protected object CurrentAgent
        {
            get
            {
                // The key uses SiteAliasId but not CustomAgentPOC, so two reads that differ only
                // in agent id map to the same key.
                string cacheKey = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "CurrentAgent");
                var obj = _cacheManager.Get<object>(cacheKey, () =>
                                                        {
                                                            var members =
                                                              Member.List(
                                                                  SearchCriteria,
                                                                  new List<OrderByStruct>(),
                                                                  0,
                                                                  1,
                                                                  RewriteUrlHelper.SiteID).DataSource as IList;
                                                            // Only the first member of the result is used. With
                                                            // no result a placeholder is returned instead,
                                                            // holding false for MemberId, 0 for the other ids
                                                            // and "N/A" for text. It is handed to the cache
                                                            // manager just like a real member.
                                                            if (members != null && members.Count > 0)
                                                                return members[0];
                                                            else
                                                                return new
                                                                           {
                                                                               MemberId = false,
                                                                               SiteId = 0,
                                                                               OfficeId = 0,
                                                                               VoipPhone = 0,
                                                                               AccessLevel = "N/A",
                                                                               Alias = "N/A",
                                                                               Email = "N/A",
                                                                               FirstName = "N/A",
                                                                               LastName = "N/A",
                                                                               ContactMethod = "N/A",
                                                                               Description = "N/A",
                                                                               Contact_FaceBook = "N/A",
                                                                               Contact_GooglePlus = "N/A",
                                                                               Contact_LinkedIn = "N/A",
                                                                               Contact_NickName = "N/A",
                                                                               Contact_Pinterest = "N/A",
                                                                               Contact_Twitter = "N/A",
                                                                               Contact_WebSite = "N/A",
                                                                               Latitude = "N/A",
                                                                               Longitude = "N/A",
                                                                               VideoChat = "N/A",
                                                                               WorkVoiceMail = "N/A",
                                                                               MobileCarrier = "N/A",
                                                                               MobilePhone = "N/A",
                                                                               OtherPhone = "N/A",
                                                                               UserName = "N/A",
                                                                               VoipSipAddress = "N/A",
                                                                               WorkPhone = "N/A",
                                                                               WorkFax = "N/A",
                                                                               Address = "N/A",
                                                                               City = "N/A",
                                                                               Country = "N/A",
                                                                               State = "N/A",
                                                                               MiddleName = "N/A",
                                                                               Zip = "N/A"
                                                                           };
                                                        });
                return obj;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Created after base.OnInit and before Page_Load, so every cached property is usable
            // from LoadPage.
            _cacheManager = new PerRequestCacheManager(Context);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only forwards to LoadPage, which subclasses override.
            LoadPage();
        }

        /// <summary>
        /// Empty here, so a module that doesn't override it does nothing on load.
        /// </summary>
        protected virtual void LoadPage()
        {

        }

    }
}
