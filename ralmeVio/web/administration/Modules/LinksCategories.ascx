<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.CategoryTypeProp" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        rptCategories.DataSource = ralmeVio.Data.Entities.Category.GetCategories(SiteId, CategoryTypeId, null, 0, int.MaxValue);
        rptCategories.DataBind();
    }
</script>
<div class="categories">
    <% if (ShowTitle == true) { %><h2><%= ModuleTitle %></h2><% } %>
    <asp:Repeater ID="rptCategories" runat="server">
        <ItemTemplate>
            <div class="category">
                <%# Eval("Name") %> (<%# Eval("Items.Count") %> links)
                <asp:HyperLink runat="server" Text="Links" NavigateUrl='<%# "~/administration/" + ListItems + ".aspx?CategoryId=" + Eval("Id") %>' Visible='<%# PageExists(ListItems) %>' />
            </div>
        </ItemTemplate>
    </asp:Repeater>
</div>
