<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="ralmeVio.Administration" %>
<%@ Import Namespace="ralmeVio.Web" %>
<script runat="server">
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        bool isGeneralAdministration;
        if (Authentication.AuthenticateUser(txtUserName.Text, txtPassword.Text, RewriteUrlHelper.SiteID, chkSaveLogin.Checked, out isGeneralAdministration) && !isGeneralAdministration)
        {
            Session["SiteId"] = RewriteUrlHelper.SiteID;
            Session["chkSaveLogin"] = chkSaveLogin.Checked;
            Response.Redirect(RewriterUrlUtil.GetFullBasePath() + "/" + RewriterUrlUtil.ADMINISTRATION_FOLDER.ToLower());
        }
        else
            litMessage.Text = "The user name or the password is wrong.";
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Sign in</title>
</head>
<body>
    <form id="form1" runat="server">
        <p class="message"><asp:Literal ID="litMessage" runat="server" /></p>
        <div>User name <asp:TextBox ID="txtUserName" runat="server" /></div>
        <div>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></div>
        <div><asp:CheckBox ID="chkSaveLogin" runat="server" Text="Keep me signed in" /></div>
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
    </form>
</body>
</html>
