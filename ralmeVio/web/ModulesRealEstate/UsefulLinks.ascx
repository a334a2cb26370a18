<%@ Control Language="C#" Inherits="ralmeVio.Web.syriVoGuideUsefulLinksBase" %>
<%@ Register TagPrefix="dc" Namespace="ralmeVio.DataCore" Assembly="ralmeVio" %>
<asp:Repeater ID="rptCategories" runat="server" OnItemDataBound="rptCategories_ItemDataBound">
    <ItemTemplate>
        <h3><%# Eval("Name") %></h3>
        <dc:MultiTemplateRepeater ID="rptItems" runat="server" AllowPaging="false">
            <ItemTemplate><div class="link-item"><a href="<%# Eval("Link") %>"><%# Eval("Name") %></a></div></ItemTemplate>
        </dc:MultiTemplateRepeater>
        <asp:Repeater ID="rptSubCategories" runat="server" DataSource='<%# SubCategories((ralmeVio.Data.Entities.Category)Container.DataItem) %>'>
            <ItemTemplate>
                <h4><%# Eval("Name") %></h4>
                <dc:MultiTemplateRepeater ID="rptSubItems" runat="server" AllowPaging="false" DataSource='<%# CategoryItems((ralmeVio.Data.Entities.Category)Container.DataItem) %>'>
                    <ItemTemplate><div class="link-item"><a href="<%# Eval("Link") %>"><%# Eval("Name") %></a></div></ItemTemplate>
                </dc:MultiTemplateRepeater>
            </ItemTemplate>
        </asp:Repeater>
    </ItemTemplate>
</asp:Repeater>
