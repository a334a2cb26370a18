<%@ Control Language="C#" Inherits="ralmeVio.Web.ListingPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="ralmeVio.DataCore" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="dc" Namespace="ralmeVio.DataCore" Assembly="ralmeVio" %>
<%@ Register TagPrefix="lst" TagName="Details" Src="~/ModulesRealEstate/Templates/ListingDetails.ascx" %>
<script runat="server">
    public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy)
    {
        return ralmeVio.Data.Entities.Listing.ListSearchResults(searchCriteria, defaultExpression, orderBy, 0, 1,
            RewriteUrlHelper.SiteID, null, null, false, false, string.Empty, null, ParentSiteId);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        BindData(rptData);
        var found = rptData.DataSource as CustomDataSource;
        phNoResults.Visible = ShowNoResults && (found == null || found.TotalItems == 0);
        // The page's title, description and keywords tell of the listing.
        var page = Page as IDefaultWebPage;
        if (page != null && found != null && found.TotalItems > 0)
        {
            page.SetTitle(MetaTags.MetaTagTitleDetailsPage(found));
            page.MetaDescription = MetaTags.MetaTagDescriptionDetailsPage(found);
            page.MetaKeywords = MetaTags.MetaTagKeywordsDetailsPage(found);
        }
    }
</script>
<dc:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="false">
    <ItemTemplate><lst:Details ID="details" runat="server" /></ItemTemplate>
</dc:MultiTemplateRepeater>
<asp:PlaceHolder ID="phNoResults" runat="server" Visible="false">
    <p class="no-results">This listing is not available.</p>
</asp:PlaceHolder>
