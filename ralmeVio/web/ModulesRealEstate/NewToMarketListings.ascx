<%@ Control Language="C#" Inherits="ralmeVio.Web.NewToMarketListings" %>
<%@ Register TagPrefix="dc" Namespace="ralmeVio.DataCore" Assembly="ralmeVio" %>
<script runat="server">
    public override int FeaturedListingsNumber { get { return 4; } }

    public override string Development { get; set; }

    protected void Page_Load(object sender, EventArgs e)
    {
        BindData(rptData);
    }
</script>
<div class="new-listings">
    <dc:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="false" />
</div>
