<%@ Control Language="C#" Inherits="MyAccount" %>
<%@ Import Namespace="ralmeVio.CMS" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="ralmeVio" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<%@ Register TagPrefix="rvc" Namespace="ralmeVio.Web.Components" Assembly="ralmeVio" %>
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
        if (reCaptcha.CaptchaEnabled)
            ((PageBase)Page).AddCompositeScript("jQuery");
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
        // With the site's EnableReCaptcha On, a post whose reCAPTCHA answer is not valid is refused.
        lblReCaptcha.Visible = reCaptcha.CaptchaEnabled && Page.IsValid && !reCaptcha.Validate();
        if (!Page.IsValid || lblReCaptcha.Visible)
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
    <rvc:GoogleReCaptcha ID="reCaptcha" runat="server" ErrorMessage="Please tick the box." />
    <asp:Label ID="lblReCaptcha" runat="server" CssClass="callout" Visible="false" Text="Please tick the box to show that you are not a robot." />
    <asp:LinkButton ID="lnkLogin" runat="server" Text="Sign in" OnClick="lnkLogin_Click" />
    <p class="social-login"><a href="<%= HttpUtility.HtmlAttributeEncode(FacebookLoginUrl) %>">Sign in with Facebook</a>
        <asp:LinkButton ID="lnkGoogle" runat="server" Text="Sign in with Google" OnClick="lnkGoogle_Click" CausesValidation="false" /></p>
    <p><a href="/myaccountregister?ActionMyAccount=Register">Make an account</a></p>
</div>
