<%@ Control Language="C#" Inherits="ralmeVio.Web.UsefulLinksBase" %>
<%@ Register TagPrefix="dc" Namespace="ralmeVio.DataCore" Assembly="ralmeVio" %>
<asp:Repeater ID="rptCategories" runat="server" OnItemDataBound="rptCategories_ItemDataBound">
    <ItemTemplate>
        <h3><%# Eval("Name") %></h3>
        <dc:MultiTemplateRepeater ID="rptItems" runat="server" AllowPaging="false">
            <ItemTemplate><div class="link-item"><a href="<%# Eval("Link") %>"><%# Eval("Name") %></a></div></ItemTemplate>
        </dc:MultiTemplateRepeater>
        <asp:Repeater ID="rptChildCategories" runat="server" DataSource='<%# Eval("Childs") %>' OnItemDataBound="rptChildCategories_ItemDataBound">
            <ItemTemplate>
                <h4><%# Eval("Name") %></h4>
                <dc:MultiTemplateRepeater ID="rptChildItems" runat="server" AllowPaging="false">
                    <ItemTemplate><div class="link-item"><a href="<%# Eval("Link") %>"><%# Eval("Name") %></a></div></ItemTemplate>
                </dc:MultiTemplateRepeater>
            </ItemTemplate>
        </asp:Repeater>
    </ItemTemplate>
</asp:Repeater>
