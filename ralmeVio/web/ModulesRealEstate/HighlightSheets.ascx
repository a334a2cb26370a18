<%@ Control Language="C#" Inherits="ralmeVio.Web.ListingPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="ralmeVio.DataCore" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="dc" Namespace="ralmeVio.DataCore" Assembly="ralmeVio" %>
<%@ Register TagPrefix="hs" TagName="Header" Src="~/ModulesRealEstate/Templates/HighlightSheetsHeader.ascx" %>
<script runat="server">
    // The highlight sheets of the listings the query names (?ListingName=710001,710002): a header and a sheet for
    // each listing; a print (the header's or a sheet's, with the site's EnablePrintToPdf) answers the sheets as a PDF.
    ralmeVio.HighlightSheetPrintEventArgs print;

    protected override void OnInit(EventArgs e)
    {
        var sheet = new HighlightSheetsControlTemplate("~/ModulesRealEstate/Templates/HighlightSheet.ascx");
        sheet.Print += Sheets_Print;
        rptData.ItemTemplate = sheet;
        header.Print += Sheets_Print;
        // PageBase knows these sheets only by their address (PageId 0): the prints post back to it, not to Default.aspx.
        Page.Form.Action = Request.RawUrl;
        base.OnInit(e);
    }

    public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy)
    {
        return ralmeVio.Data.Entities.Listing.ListSearchResults(searchCriteria, defaultExpression, orderBy, 0, 20,
            RewriteUrlHelper.SiteID, null, null, true, true, string.Empty, null, ParentSiteId);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        header.DataBind();
        BindData(rptData);
    }

    void Sheets_Print(object sender, ralmeVio.HighlightSheetPrintEventArgs e)
    {
        print = e;
        BindData("ListingName=" + e.Listing, rptData);
    }

    protected override void Render(HtmlTextWriter writer)
    {
        if (print == null)
        {
            base.Render(writer);
            return;
        }
        // The sheets without their print links.
        foreach (RepeaterItem item in rptData.Items)
            item.FindControl("highlightSheetsControlTemplate").FindControl("lnkPrint").Visible = false;
        var sheets = new StringWriter();
        rptData.RenderControl(new HtmlTextWriter(sheets));
        byte[] pdf = string.Format("<html><head><meta charset=\"utf-8\" /><title>{0}</title></head><body>{1}</body></html>",
            HttpUtility.HtmlEncode(RewriteUrlHelper.CurrentSite.Name), sheets).AsPdf(print.PageOrientation);
        Response.Clear();
        Response.ContentType = "application/pdf";
        Response.AddHeader("Content-Disposition", "attachment; filename=HighlightSheets-" + print.Listing.Replace(",", "-") + ".pdf");
        Response.BinaryWrite(pdf);
        Response.End();
    }
</script>
<hs:Header ID="header" runat="server" />
<dc:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="false" />
