<%@ Control Language="C#" Inherits="MyAccount" %>
<%@ Import Namespace="ralmeVio.CMS" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="ralmeVio" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<script runat="server">
    // A buyer signs in with the e-mail and password of the account; the account home opens.
    protected void lnkLogin_Click(object sender, EventArgs e)
    {
        if (!Page.IsValid)
            return;
        string email = txtLoginEmail.Text.Trim(), message;
        var contact = ralmeVio.Data.Entities.Contact.GetContactByEmail(SiteId, email);
        if (contact.Id != 0 && contact.ContactPassword != txtPassword.Text)
        {
            litMessage.Text = syriVoResourceManager.GetString("Error", "Invalid_credentials_provided");
            return;
        }
        if (UserLogin(email, txtPassword.Text, chkRemember.Checked, out message, SiteId))
            Response.Redirect(RewriterUrlUtil.ToSeoUrl(RewriteUrlHelper.GetPage(PageType.BuyersMyAccountHome)));
        else
            litMessage.Text = message;
    }
</script>
<div class="myaccount-login">
    <h3>Sign in</h3>
    <p class="message"><asp:Literal ID="litMessage" runat="server" /></p>
    <ul>
        <li>E-mail *<br /><ralmeVio:RequiredTextBoxCallout ID="txtLoginEmail" runat="server" /></li>
        <li>Password *<br /><ralmeVio:RequiredTextBoxCallout ID="txtPassword" runat="server" TextMode="Password" /></li>
        <li><asp:CheckBox ID="chkRemember" runat="server" Text="Keep me signed in" /></li>
    </ul>
    <asp:LinkButton ID="lnkLogin" runat="server" Text="Sign in" OnClick="lnkLogin_Click" />
    <p><a href="/myaccountregister?ActionMyAccount=Register">Make an account</a></p>
</div>
