<%@ Control Language="C#" Inherits="MyAccount" %>
<%@ Import Namespace="ralmeVio.CMS" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="ralmeVio" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<script runat="server">
    // A buyer signs in with the e-mail and password of the account, or with Facebook or Google; the account home opens.
    string AccountHome { get { return RewriterUrlUtil.ToSeoUrl(RewriteUrlHelper.GetPage(PageType.BuyersMyAccountHome)); } }

    // Facebook's sign-in returns through FacebookLoginHandler.ashx; Google's returns here (GoogleRedirectUrl) with ?code=.
    protected string FacebookLoginUrl
    {
        get { return new ralmeVio.Services.FacebookLoginService().LoginWithSocialMediaUrl(SiteId, RewriterUrlUtil.GetFullBasePath(), AccountHome, string.Empty); }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        string message;
        if (IsPostBack || string.IsNullOrEmpty(Request.QueryString["code"]))
            return;
        FetchUserSocialDetail("google");
        if (SocialLoginData != null && !string.IsNullOrEmpty(SocialLoginData.Email)
            && UserLogin(SocialLoginData.Email, string.Empty, false, out message, SiteId, SocialLoginData))
            Response.Redirect(AccountHome);
    }

    protected void lnkGoogle_Click(object sender, EventArgs e)
    {
        GetSocialCredentials("google");
    }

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
            Response.Redirect(AccountHome);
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
    <p class="social-login"><a href="<%= HttpUtility.HtmlAttributeEncode(FacebookLoginUrl) %>">Sign in with Facebook</a>
        <asp:LinkButton ID="lnkGoogle" runat="server" Text="Sign in with Google" OnClick="lnkGoogle_Click" CausesValidation="false" /></p>
    <p><a href="/myaccountregister?ActionMyAccount=Register">Make an account</a></p>
</div>
