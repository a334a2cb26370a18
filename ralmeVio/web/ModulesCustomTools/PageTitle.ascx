<%@ Control Language="C#" %>
<%@ Implements Interface="ralmeVio.Web.ITitlePage" %>
<script runat="server">
    // The page's heading: the section's title (PageBase gives it to a section shown with its title).
    public string PageTitle { get; set; }
</script>
<h1 class="page-title"><%: PageTitle %></h1>
