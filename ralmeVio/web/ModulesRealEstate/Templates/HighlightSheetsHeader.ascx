<%@ Control Language="C#" Inherits="ralmeVio.Web.HighlightSheetsHeader" %>
<%@ Import Namespace="ralmeVio.Web" %>
<div class="highlight-sheets-header">
    <h1><%# HttpUtility.HtmlEncode(RewriteUrlHelper.CurrentSite.Name) %></h1>
    <asp:LinkButton ID="lnkPrint" runat="server" OnCommand="lnkPrint_Click" CommandArgument='<%# Request.QueryString["ListingName"] %>' Visible='<%# EnablePrintToPdf %>'>Print all as PDF</asp:LinkButton>
</div>
