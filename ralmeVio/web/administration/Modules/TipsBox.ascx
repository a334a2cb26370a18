<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.TipsBoxModule" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        BindData(rpTips);
    }
</script>
<div class="box tips-box">
    <% if (ShowTitle == true) { %><h2><%= ModuleTitle %></h2><% } %>
    <div>Tips: <span class="view-tips"><%= ViewTips %></span></div>
    <asp:Repeater ID="rpTips" runat="server">
        <ItemTemplate><div class="tip"><%# Container.DataItem %></div></ItemTemplate>
    </asp:Repeater>
</div>
