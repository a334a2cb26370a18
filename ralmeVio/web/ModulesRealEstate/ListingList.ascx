<%@ Control Language="C#" Inherits="ralmeVio.Web.ListingPage" %>
<%@ Implements Interface="ralmeVio.Web.IListTemplate" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="ralmeVio.DataCore" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="dc" Namespace="ralmeVio.DataCore" Assembly="ralmeVio" %>
<script runat="server">
    public ralmeVio.CMS.ListTemplateType TemplateType { get { return ralmeVio.CMS.ListTemplateType.FeaturedListingList; } }

    public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy)
    {
        return ralmeVio.Data.Entities.Listing.ListSearchResults(searchCriteria, defaultExpression, orderBy, rptData.CurrentPageIndex, rptData.PageSize,
            RewriteUrlHelper.SiteID, FirstWebsiteListingsExpression, FirstAgentListingsExpression, false, false, string.Empty, FeaturedOrderString, ParentSiteId);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        rptData.PageIndexChanged += (s, a) => Bind();
        if (!IsPostBack)
            Bind();
    }

    void Bind()
    {
        BindData(rptData);
        var found = rptData.DataSource as CustomDataSource;
        phNoResults.Visible = ShowNoResults && (found == null || found.TotalItems == 0);
    }
</script>
<div class="listing-list">
    <dc:MultiTemplateRepeater ID="rptData" runat="server" PageSize="3" />
    <asp:PlaceHolder ID="phNoResults" runat="server" Visible="false">
        <p class="no-results">No listings match your search.</p>
    </asp:PlaceHolder>
</div>
