<%@ Control Language="C#" Inherits="MyAccount" %>
<%@ Import Namespace="ralmeVio.CMS" %>
<%@ Import Namespace="ralmeVio.Data.Entities" %>
<%@ Import Namespace="ralmeVio.Web" %>
<script runat="server">
    // The signed-in buyer's account: the saved searches (with their notifications) and saved listings, and
    // updating the account's details, signing out. Without a buyer signed in, the sign-in page opens.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Authenticated)
        {
            Response.Redirect(RewriterUrlUtil.ToSeoUrl(RewriteUrlHelper.GetPage(PageType.BuyersLogin)));
            return;
        }
        litName.Text = HttpUtility.HtmlEncode(CurrentContact.Person.FullName);
        litSearches.Text = GetNumberOfSavedSearches();
        litListings.Text = GetNumberOfSavedListings();
        litNotifications.Text = GetNumberOfNotifications();
        rptSearches.DataSource = ContactSavedSearch.GetSavedSearchesForContact(CurrentContact.Id);
        rptSearches.DataBind();
        rptListings.DataSource = ContactSavedListings.GetListingsForContact(CurrentContact.Id);
        rptListings.DataBind();
    }

    // The page where the buyer changes a saved search: its criteria fill the search form, which saves them back
    // to the search (ContactSavedSearchId) and returns here (ReturnUrl).
    protected string EditSearchUrl(object search)
    {
        var saved = (ContactSavedSearch)search;
        return RewriterUrlUtil.ToSeoUrl(RewriteUrlHelper.GetPage(PageType.MY_ACCOUNT_EDIT_PREFERENCES) + "&" + saved.SearchCriteria
            + "&ContactSavedSearchId=" + saved.Id + "&ReturnUrl=" + HttpUtility.UrlEncode(RewriteUrlHelper.GetPage(PageType.BuyersMyAccountHome)));
    }

    protected void lnkSignOut_Click(object sender, EventArgs e)
    {
        SignOut();
    }
</script>
<div class="myaccount-home">
    <h3>Welcome, <asp:Literal ID="litName" runat="server" /></h3>
    <h4>Saved searches <asp:Literal ID="litSearches" runat="server" /></h4>
    <ul>
        <asp:Repeater ID="rptSearches" runat="server"><ItemTemplate>
            <li><a href="/results?<%# HttpUtility.HtmlAttributeEncode((string)Eval("SearchCriteria")) %>"><%# HttpUtility.HtmlEncode((string)Eval("SearchName")) %></a>
                <a class="edit-search" href="<%# HttpUtility.HtmlAttributeEncode(EditSearchUrl(Container.DataItem)) %>">Change</a></li>
        </ItemTemplate></asp:Repeater>
    </ul>
    <p>Notifications <asp:Literal ID="litNotifications" runat="server" /></p>
    <h4>Saved listings <asp:Literal ID="litListings" runat="server" /></h4>
    <ul>
        <asp:Repeater ID="rptListings" runat="server"><ItemTemplate>
            <li><a href="/property/?ListingName=<%# Eval("Listing.ListingName") %>">ML# <%# Eval("Listing.ListingName") %></a></li>
        </ItemTemplate></asp:Repeater>
    </ul>
    <p><a href="/myaccountregister">Update my account</a></p>
    <asp:LinkButton ID="lnkSignOut" runat="server" Text="Sign out" OnClick="lnkSignOut_Click" />
</div>
