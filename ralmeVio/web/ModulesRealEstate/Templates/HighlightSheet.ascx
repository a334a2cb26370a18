<%@ Control Language="C#" Inherits="ralmeVio.Web.HighlightSheetsItemBase" %>
<%@ Import Namespace="ralmeVio.Data" %>
<script runat="server">
    // HighlightSheetsControlTemplate loads this control through a page of its own; on Mono it and its print link
    // keep that page, so they take the page they are shown on.
    protected override void OnInit(EventArgs e)
    {
        Page = Parent.Page;
        lnkPrint.Page = Page;
        base.OnInit(e);
    }

    object Row { get { return ((RepeaterItem)Parent).DataItem; } }
</script>
<div class="highlight-sheet">
    <h2><%# Utils.GetValue(Row, "ListingFullAddress") %></h2>
    <div class="listing-price"><%# ListingPrice(Row) %></div>
    <div class="listing-status"><%# ralmeVio.Web.syriVoResourceManager.GetListingStatusString(Utils.GetValue(Row, "Status").ToString()) %> - MLS# <%# Utils.GetValue(Row, "ListingName") %></div>
    <img alt="" src="<%# HttpUtility.HtmlAttributeEncode(Utils.GetMediaImage(Row, "DefaultListingMediaImage")) %>?Width=480&amp;height=360" />
    <p class="listing-description"><%# Utils.GetValue(Row, "Description") %></p>
    <asp:LinkButton ID="lnkPrint" runat="server" OnCommand="lnkPrint_Click" CommandArgument='<%# Utils.GetValue(Row, "ListingName") %>' Visible='<%# EnablePrintToPdf %>'>Print as PDF</asp:LinkButton>
</div>
