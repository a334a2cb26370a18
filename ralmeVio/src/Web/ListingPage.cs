using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using ralmeVio.DataCore;
using ralmeVio.Components;
using ralmeVio.Web;
using ralmeVio.Data.Entities;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.CMS;
using System.Configuration;
using SearchType = ralmeVio.Data.Entities.SearchType;

namespace ralmeVio.Web
{
  /// <summary>
  /// View Page for embedded module ListingList
  /// </summary>
  public abstract class ListingPage : syriVoModuleBase
      , IListPage
      , IDefaultCriteria
      , IDefinePages
      , IDefaultOrderBy
  {
    #region extendedClass Members
    private List<OrderByStruct> orderBy;
    #endregion
    #region Methods

    /// <summary>
    /// DataSource to databind (after databind is complete, make the modal popup visible)
    /// </summary>
    /// <param name="rptData">type MultiTemplateRepeater: The repeater</param>
    /// <param name="defaultExpression">type String: The criteria from the DefaultCriteria property</param>
    /// <returns>type CustomDataSource: DataSource object</returns>
    public abstract CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy);

    /// <summary>
    /// overridden page_init to load the templates for the repeater
    /// </summary>
    /// <param name="sender">type Object</param>
    /// <param name="e">type EventArgs</param>
    protected void Page_Init(object sender, EventArgs e)
    {
        // Templates come from ViewState and are loaded here during init; if there is no control
        // with ID "rptData", nothing is loaded.
        LoadTemplates(FindControl("rptData") as MultiTemplateRepeater, Templates);
    }

    /// <summary>
    /// takes the querystring and gets a list of changed items to be bound to the data
    /// </summary>
    protected void BindData(MultiTemplateRepeater rptData)
    {
        // Each value is encoded again while the query string is split, so an encoded "&" or "="
        // stays inside its value; HandleCriteria decodes each value.
        var query = HttpContext.Current.Request.QueryString;
        string queryString = string.Join("&", query.AllKeys.Select(k => k + "=" + HttpUtility.UrlEncode(query[k])));
        string queryStringTemp = string.Empty;
        string[] ignoredParameters = IgnoredQSParams.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

        // Loading IgnoredQSParams
        if (ignoredParameters.Count() > 0)
        {
            string[] qs = queryString.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string param in qs)
            {
                // Only the name before "=" is compared, exactly and case sensitively, with the
                // comma-separated ignored names.
                if (!ignoredParameters.Contains(param.Split('=')[0]))
                    queryStringTemp += "&" + param;
            }
        }
        else
            queryStringTemp = queryString;

        // The filtered string goes to the virtual overload, where the search and sort are decoded.
        BindData(queryStringTemp, rptData);
    }

    protected void BindData(MultiTemplateRepeater rptData, string qs)
    {

        string queryString = qs ?? "";

        BindData(queryString, rptData);
       
    }

    protected virtual void ShowPopup(object sender, ModalPopupEventArgs e) { }
    protected virtual void ExitPopup(object sender, ModalPopupEventArgs e) { }

    /// <summary>
    /// Loads the templates into the repeater
    /// </summary>
    /// <param name="rptData">type:MultiTemplateRepeater The Repeater</param>
    /// <param name="Templates">type: List<PageListTemplate> A List of PageListTemplates to load in the page</param>
    private void LoadTemplates(MultiTemplateRepeater rptData, List<PageListTemplate> Templates)
    {
        // With no repeater nothing is loaded and no popup handlers are attached.
        if (rptData != null)
        {
            foreach (PageListTemplate template in Templates)
            {
                CustomItemTemplate item = new CustomItemTemplate();

                var itemTemplateControl = new ModalPopupTriggerControlTemplate(template.ItemPath);
                // Both the item and the alternating template forward their popup events to this
                // page's virtual ShowPopup and ExitPopup.
                itemTemplateControl.Show += new ModalPopupHandler(ShowPopup);
                itemTemplateControl.Exit += new ModalPopupHandler(ExitPopup);
                item.ItemTemplate = itemTemplateControl;

                // The alternating template is set only when a path is given; otherwise the
                // repeater's default is used.
                if (!string.IsNullOrEmpty(template.AlternateItemPath))
                {
                    var alternateItemTemplateControl = new ModalPopupTriggerControlTemplate(template.AlternateItemPath);
                    alternateItemTemplateControl.Show += new ModalPopupHandler(ShowPopup);
                    alternateItemTemplateControl.Exit += new ModalPopupHandler(ExitPopup);
                    item.AlternatingItemTemplate = alternateItemTemplateControl;
                }

                item.Expression = template.Expression;
                rptData.CustomItemTemplates.Add(item);
            }
        }
    }

    /// <summary>
    /// Override this to provide the DataSource
    /// </summary>
    public virtual CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy, string customOrderString)
    {
        return null;
    }

    /// <summary>
    /// based on the given searchType, returns the field to search by
    /// </summary>
    /// <param name="searchType">type SearchType: The search type of the object</param>
    /// <returns>type String: the field to search by</returns>
    private static string SearchByKeyword(Data.Entities.SearchType searchType)
    {
      switch (searchType)
      {
        case Data.Entities.SearchType.Zip: return "Property.Address.Zip";
        case Data.Entities.SearchType.ListingName: return "ListingName";
        case Data.Entities.SearchType.City: return "Property.Address.City";
        case Data.Entities.SearchType.Address:
        default: return "StreetAddress";
      }
    }

    #region SiteReference
    public int? ParentSiteId
    {
      get
      {
        int parentSiteId = 0;
        // A missing, non-numeric or zero setting gives null, so 0 never counts as a parent site
        // id.
        string siteId = Setting.GetSiteSettings(RewriteUrlHelper.SiteID).Key("ParentSiteId");
        if (!String.IsNullOrEmpty(siteId))
          Int32.TryParse(siteId, out parentSiteId);

        return parentSiteId == 0 ? (int?)null : parentSiteId;
      }
    }
    #endregion
    #region AgentId
    public string AgentId
    {
      get
      {
        // The first read copies AgentId from the query string into ViewState, so on postback the
        // first value is kept even if the URL changes.
        if (ViewState["AgentId"] == null)
          ViewState["AgentId"] = Request.QueryString["AgentId"];
        return (string)ViewState["AgentId"];
      }
      set
      {
        ViewState["AgentId"] = value;
      }
    }
    #endregion
    /// <summary>
    /// valid if agent is part of website
    /// </summary>
    public bool ValidAgent
    {
      get
      {
        // An empty or non-numeric AgentId counts as valid; only a numeric id with no member-site
        // record for this site is rejected.
        bool isValid = true; // if no AgentId match then isValid = True
        int agentId = 0;
        if (!String.IsNullOrEmpty(AgentId))
        {
          if (Int32.TryParse(AgentId, out agentId))
          {
            MemberSite site = MemberSite.GetByMemberIdSiteId(agentId, RewriteUrlHelper.SiteID);
            isValid = site != null;
          }
        }
        return isValid;
      }
    }

    /// <summary>
    /// Binds the data to the repeater
    /// </summary>
    /// <param name="queryString">type String:The querystring from the url or the request</param>
    /// <param name="rptData">type RepeaterEx:The repeater that we are using to display the data</param>
    public virtual void BindData(string queryString, MultiTemplateRepeater rptData)
    {
      // For an agent not linked to this site, nothing is bound and the repeater stays empty.
      if (!ValidAgent)
        return;

      if (!String.IsNullOrEmpty(SearchType))
        FeaturedListings = SearchType;

      var searchCriteria = Criteria.DecodeCriteria(queryString, HandleCriteria);

      Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "MySearch",
          string.Format("var MySearch='{0}'", HttpUtility.JavaScriptStringEncode(searchCriteria.ToQueryString())),
          true);

      var orderBy = OrderByStruct.DecodeOrderBy(queryString);

      // An "orderby=" in the URL clears DefaultOrderBy, so the URL sort is kept and the page
      // default is dropped from then on.
      if (queryString.IndexOf("orderby=", StringComparison.CurrentCultureIgnoreCase) != -1)
      {
        DefaultOrderBy = null;
      }

      // When a page default is still set, any sort decoded from the URL is thrown away.
      if (!String.IsNullOrEmpty(DefaultOrderBy))
        orderBy = new List<OrderByStruct>();
      
      orderBy.CombineWith(OrderBy);
      // Id DESC goes last, after every other sort field, and acts as a tie-breaker.
      orderBy.Add(new OrderByStruct("Id", OrderDirection.DESC));
      orderBy.AddFirst(DefaultOrderByList);

      // SearchFor gives the fixed page criteria, passed apart from the criteria taken from the
      // URL.
      var ds = DataSource(rptData, searchCriteria, SearchFor, orderBy);
      rptData.DataSource = ds;

      Log(string.Format("Start rptData.DataBind: {0:o}", DateTime.Now));
      rptData.DataBind();
      Log(string.Format("End rptData.DataBind: {0:o}", DateTime.Now));
    }

    private List<OrderByStruct> OrderBy
    {
      get
      {
        // Decoded once per page instance; a later change to OrderByString is not seen here.
        if (orderBy == null)
        {
          orderBy = new List<OrderByStruct>();
          if (!String.IsNullOrEmpty(OrderByString))
            orderBy = OrderByStruct.DecodeOrderBy(OrderByString);
        }
        return orderBy;
      }
    }

    /// <summary>
    /// boolean property to decide adding AgentId to the website listing query
    /// </summary>
    public bool AgentSubsiteAddAgentIdToQuery
    {
      get
      {
        if (ViewState["AgentSubsite.AddAgentIdToQuery"] != null)
          return (bool)ViewState["AgentSubsite.AddAgentIdToQuery"];

        return false;
      }

      set
      {
        ViewState["AgentSubsite.AddAgentIdToQuery"] = value;
      }
    }

    /// <summary>
    /// The search criteria to use, as defined on the admin page.
    /// </summary>
    protected virtual string SearchFor
    {
      get
      {
          var defaultSearchCriteria = "";
          var defaultCriteria = SearchExpression.GetSearchExpressionById(DefaultCriteria, false);
          if (defaultCriteria?.Expression != null)
          {
              defaultSearchCriteria = defaultCriteria.Expression;
          }

          var webSiteSearchCriteria = SearchExpression.GetSearchExpressionById(WebsiteListings, false);
          if (webSiteSearchCriteria?.Expression != null)
          {
              defaultSearchCriteria = webSiteSearchCriteria.Expression;
          }
          else
          {
              if (!string.IsNullOrEmpty(SearchType))
              {
                  int id;
                  if (int.TryParse(SearchType, out id))
                  {
                      webSiteSearchCriteria = SearchExpression.GetSearchExpressionById(SearchType, false);
                      if (webSiteSearchCriteria?.Expression != null)
                      {
                          defaultSearchCriteria = webSiteSearchCriteria.Expression;
                      }
                  }
                  else
                  {
                      if (string.IsNullOrEmpty(defaultSearchCriteria))
                          defaultSearchCriteria = SearchType;
                  }
              }
          }

          // With both a default and a website expression found, they are joined, e.g. "(AAndB)".
          if (defaultCriteria != null && webSiteSearchCriteria != null
              && defaultCriteria.Expression != null && webSiteSearchCriteria.Expression != null)
          {
              // The joined pieces are concatenated with no spaces around "And".
              defaultSearchCriteria = '(' + defaultCriteria.Expression + "And" + webSiteSearchCriteria.Expression + ')';
          }

          // The featured expression is looked up with a cache dependency file taken from the
          // CountListingsDependencyFile app setting.
          var featuredCriteria = SearchExpression.GetSearchExpressionById(FeaturedListings, false, Server.MapPath(ConfigurationManager.AppSettings["CountListingsDependencyFile"]));
          if (!string.IsNullOrEmpty(featuredCriteria?.Expression))
          {
              // Featured criteria are ANDed onto whatever was built so far, or used alone when
              // nothing was built.
              defaultSearchCriteria = !string.IsNullOrEmpty(defaultSearchCriteria) ? '(' + defaultSearchCriteria + "And" + featuredCriteria.Expression + ')' : featuredCriteria.Expression;
          }

          int developmentSiteId;
          // The DevelopmentSiteId rewrite is done only when there is a current page and the id in
          // the URL is numeric.
          if (RewriteUrlHelper.CurrentPage != null && Request.QueryString["DevelopmentSiteId"] != null
               && int.TryParse(Request.QueryString["DevelopmentSiteId"], out developmentSiteId))
          {
              defaultSearchCriteria = DevelopmentSite.UpdateWebsiteListingCriteria(developmentSiteId, RewriteUrlHelper.SiteID, (int)RewriteUrlHelper.CurrentPage.PageType, defaultSearchCriteria);
          }
          return defaultSearchCriteria;

      }
    }

    protected string SearchType
    {
      get { return Page.Request.QueryString["SearchType"] != null ? Page.Request.QueryString["SearchType"] : ""; }
    }

    #endregion

    #region Property Members
    /// <summary>
    /// Gets or sets the  id of the search expression that we will use for narrowing down our marlet
    /// </summary>
    /// <value>type:String The Id of the search expression to be used</value>
    public string DefaultCriteria
    {
      get
      {
        if (ViewState["DefaultCriteria"] != null)
          return (string)ViewState["DefaultCriteria"];

        return null;
      }
      set
      {
        ViewState["DefaultCriteria"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the featured order
    /// </summary>
    /// <value>type:String The featured order retrieved from tblPages</value>
    public string FeaturedOrderString
    {
      get
      {
        if (ViewState["FeaturedOrderString"] != null)
          return (string)ViewState["FeaturedOrderString"];

        return null;
      }
      set
      {
        ViewState["FeaturedOrderString"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the ignored parameters(QuerystringParameter) for listing url
    /// </summary>
    /// <value>type:String The ignored parameters retrieved from tblPages</value>
    public string IgnoredQSParams
    {
      get
      {
        if (ViewState["IgnoredQSParams"] != null)
          return (string)ViewState["IgnoredQSParams"];

        return string.Empty;
      }
      set
      {
        ViewState["IgnoredQSParams"] = value;
      }
    }

    /// <summary>
    /// Set if No Listing result found message to be displayed
    /// </summary>
    public bool ShowNoResults
    {
      get
      {
        if (ViewState["ShowNoResults"] != null)
          return (bool)ViewState["ShowNoResults"];

        return true;
      }
      set
      {
        ViewState["ShowNoResults"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the default order
    /// </summary>
    /// <value>type:String The default order retrieved from tblPages</value>
    public string DefaultOrderBy
    {
      get
      {
        if (ViewState["DefaultOrderBy"] != null)
          return (string)ViewState["DefaultOrderBy"];

        return null;
      }
      set
      {
        ViewState["DefaultOrderBy"] = value;
      }
    }

    private List<OrderByStruct> DefaultOrderByList
    {
      get
      {
        var defaultOrderBy = new List<OrderByStruct>();
        if (!string.IsNullOrEmpty(DefaultOrderBy))
          defaultOrderBy = OrderByStruct.DecodeOrderBy(DefaultOrderBy);
        return defaultOrderBy;
      }
    }

    /// <summary>
    /// Gets or sets the search expression id for editing of listings on the page.
    /// </summary>
    /// <value>type:String The Id of the search expression to be used</value>
    public string AdminEditListings
    {
      get
      {
        if (ViewState["AdminEditListings"] != null)
          return (string)ViewState["AdminEditListings"];

        return null;
      }
      set
      {
        ViewState["AdminEditListings"] = value;
      }
    }

    /// <summary>
    /// Gets or sets a click since this will now have console and display option
    /// </summary>
    public string ShowWebsiteListingsFirst
    {
      get
      {
        if (ViewState["ShowWebsiteListingsFirst"] != null)
          return (string)ViewState["ShowWebsiteListingsFirst"];
        return "Off";
      }
      set
      {
        ViewState["ShowWebsiteListingsFirst"] = value;
      }
    }

    /// <summary>
    /// Gets or sets a click since this will now have console and display option
    /// </summary>
    public string ShowAgentListingsFirst
    {
      get
      {
        if (ViewState["ShowAgentListingsFirst"] != null)
          return (string)ViewState["ShowAgentListingsFirst"];
        return "Off";
      }
      set
      {
        ViewState["ShowAgentListingsFirst"] = value;
      }
    }

    public string ShowAddressForListings
    {
      get
      {
        if (ViewState["ShowAddressForListings"] != null)
          return (string)ViewState["ShowAddressForListings"];
        return "Off";
      }
      set
      {
        ViewState["ShowAddressForListings"] = value;
      }
    }

    public string ShowAddressForBRSListings
    {
      get
      {
        if (ViewState["ShowAddressForBRSListings"] != null)
          return (string)ViewState["ShowAddressForBRSListings"];
        return "Off";
      }
      set
      {
        ViewState["ShowAddressForBRSListings"] = value;
      }
    }

    /// <summary>
    /// Gets the search expression id for editing of listings on the page.
    /// </summary>
    /// <value>type:String The Id of the search expression to be used</value>
    public string FirstWebsiteListingsExpression
    {
      get
      {
        // Case-insensitive "On" switches this on; any other value gives null.
        if (ShowWebsiteListingsFirst.Equals("On", StringComparison.InvariantCultureIgnoreCase))
          return AdminEditListings;
        return null;
      }
    }

    /// <summary>
    /// Gets the search expression id for editing of listings on the page.
    /// </summary>
    /// <value>type:String The Id of the search expression to be used</value>
    public string FirstAgentListingsExpression
    {
      get
      {
        if (ShowAgentListingsFirst.Equals("On", StringComparison.InvariantCultureIgnoreCase))
        {
          if (!String.IsNullOrEmpty(Request.QueryString["AgentId"]))
            return String.Format("(AgentId@Equal@{0})", Request.QueryString["AgentId"]);
        }
        return null;
      }
    }

    protected Action<Criteria> HandleCriteria = cs =>
    {
      cs.Value = HttpUtility.UrlDecode(cs.Value.ToString());
      if (cs.ObjectKey.QSValue == "Keyword")
      {
        // Find out what type of search we are performing
        var searchField = ListingPage.SearchByKeyword(Data.Entities.Listing.GetKeywordSearchType(cs.Value.ToString(), RewriteUrlHelper.SiteID));
        cs.ObjectKey = new CriteriaStruct { DBObject = searchField, Operand = Operand.Equal, QSValue = searchField, IsChanged = true };
      }
    };

    // IDefinePages Members:
    ralmeVio.CMS.PageType IDefinePages.DetailsPageType
    {
      get
      {
        int result = (int)PageType.Detail;
        // A non-numeric DetailsPage makes TryParse set the result to 0, not to the Detail default.
        // The same holds for the two properties below.
        int.TryParse(DetailsPage, out result);
        return (PageType)result;
      }
    }
    ralmeVio.CMS.PageType IDefinePages.SearchResultsPageType
    {
      get
      {
        int result = (int)PageType.Static;
        int.TryParse(SearchResultsPage, out result);
          return (PageType)result;
      }
    }
    ralmeVio.CMS.PageType IDefinePages.SearchPageType
    {
      get
      {
        int result = (int)PageType.Search;
        int.TryParse(SearchPage, out result);
         return (PageType)result;
      }
    }

    /// <summary>
    /// Gets or sets the Search Page the search results derive their searches from
    /// </summary>
    /// <value>type: String the Id of the search page</value>
    public string SearchPage
    {
      get
      {
        if (ViewState["SearchPage"] != null)
          return (string)ViewState["SearchPage"];

        return String.Format("{0}", (int)PageType.Search);
      }
      set
      {
        ViewState["SearchPage"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the Id of the details page to use
    /// </summary>
    /// <value>type: String the Id of the Details page</value>
    public string DetailsPage
    {
      get
      {
        if (ViewState["DetailsPage"] != null)
          return (string)ViewState["DetailsPage"];

        return String.Format("{0}", (int)PageType.Detail);
      }
      set
      {
        ViewState["DetailsPage"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the search results page to use
    /// </summary>
    /// <value>type: String the Id of the search results page</value>
    public string SearchResultsPage
    {
      get
      {
        if (ViewState["SearchResultsPage"] != null)
          return (string)ViewState["SearchResultsPage"];

        return String.Format("{0}", (int)PageType.Static);
      }
      set
      {
        ViewState["SearchResultsPage"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the search expression id for the listings that are determined to show on this list
    /// </summary>
    /// <value>type:String The Id of the search expression to be used</value>
    public string WebsiteListings
    {
      get
      {
        if (ViewState["WebsiteListings"] != null)
          return (string)ViewState["WebsiteListings"];

        return null;
      }
      set
      {
        ViewState["WebsiteListings"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the search expression id for the featured (Dependency) listings that are determined to show on this list
    /// </summary>
    /// <value>type:String The Id of the search expression to be used</value>
    public string FeaturedListings
    {
      get
      {
        if (ViewState["FeaturedListings"] != null)
          return (string)ViewState["FeaturedListings"];

        return null;
      }
      set
      {
        ViewState["FeaturedListings"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the Order By String
    /// </summary>
    /// <value>type:String The Order By</value>
    public string OrderByString
    {
      get
      {
        if (ViewState["OrderByString"] != null)
          return (string)ViewState["OrderByString"];

        return null;
      }
      set
      {
        ViewState["OrderByString"] = value;
      }
    }

    /// <summary>
    /// Gets or sets the ability to show the Listing Details Page in a new Tab or Window
    /// </summary>
    /// <value>type:String On or Off</value>
    public string DetailsPageTargetBlank
    {
      get
      {
        if (ViewState["DetailsPageTargetBlank"] != null && ViewState["DetailsPageTargetBlank"].ToString().Equals("On", StringComparison.InvariantCultureIgnoreCase))
          return "_blank";
        return "_self";
      }
      set
      {
        ViewState["DetailsPageTargetBlank"] = value;
      }
    }

    public string HasMyAccount
    {
      get
      {
        if (ViewState["HasMyAccount"] != null)
          return (string)ViewState["HasMyAccount"];

        return "On";
      }
      set
      {
        ViewState["HasMyAccount"] = value;
      }
    }

    public bool ListingNameAndAddressInTitleBar
    {
      get
      {
        if (ViewState["ListingNameAndAddressInTitleBar"] != null)
          return (bool)ViewState["ListingNameAndAddressInTitleBar"];

        return false;
      }
      set
      {
        ViewState["ListingNameAndAddressInTitleBar"] = value;
      }
    }

    #endregion
    #region Methods
    /// <summary>
    /// method to add FB Metatags
    /// </summary>
    /// <param name="tag">Facebook Meta tag</param>
    /// <param name="value">content of the meta tag</param>
    protected void AddFacebookMeta(string tag,string value)
    {
       if (!string.IsNullOrEmpty(value))
        {
            var fb = new System.Web.UI.HtmlControls.HtmlMeta();
            fb.Attributes.Add("property", tag);
            fb.Attributes.Add("content", value);
            Page.Header.Controls.Add(fb);
        }
    }     

    #endregion


    #region Template List
    /// <summary>
    /// gets or sets the templates to be used in the repeater
    /// </summary>
    /// <value>type: List<PageListTemplate> A List of templates to use in the page </value>
    public List<PageListTemplate> Templates
    {
      get
      {
        // The list is stored in ViewState, so everything added to it must be serializable.
        if (ViewState["TemplatesToLoad"] == null)
          ViewState["TemplatesToLoad"] = new List<PageListTemplate>();
        return (List<PageListTemplate>)ViewState["TemplatesToLoad"];
      }
      set
      {
        
          ViewState["TemplatesToLoad"] = value;
      }

    }
    #endregion Template List
          
  }
}
