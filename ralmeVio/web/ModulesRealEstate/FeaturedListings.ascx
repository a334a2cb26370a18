<%@ Control Language="C#" Inherits="ralmeVio.Web.Homepage_FeaturedListings" %>
<%@ Register TagPrefix="dc" Namespace="ralmeVio.DataCore" Assembly="ralmeVio" %>
<script runat="server">
    public override int FeaturedListingsNumber { get { return 4; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        BindData(rptData);
    }
</script>
<div class="featured-listings">
    <dc:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="false" />
</div>
