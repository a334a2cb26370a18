<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Register TagPrefix="ws" TagName="Generator" Src="~/administration/WebsitesAdmin/Generator.ascx" %>
<%@ Register Assembly="stubs" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<script runat="server">
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The signed-in administrator (a CMSPrincipal) the generator checks for the Websites level.
        ralmeVio.Administration.Authentication.TryAuthenticate();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Posts back to the address the browser asked for (Mono's form would post to the rewritten one).
        form1.Action = Request.RawUrl;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Site generator</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <ajaxToolkit:ToolkitScriptManager ID="ToolkitScriptManager" runat="server" />
        <ws:Generator ID="generator" runat="server" />
    </form>
</body>
</html>
