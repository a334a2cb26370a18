<%@ Control Language="C#" Inherits="ListingsSearchBase" %>
<%@ Register TagPrefix="rv" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<div class="listing-search">
    <label>Town, zip, street or MLS#</label>
    <asp:TextBox ID="txtKeyword" runat="server" />
    <label>Type</label>
    <asp:DropDownList ID="ddlPropertyTypes" runat="server" />
    <label>Towns</label>
    <asp:ListBox ID="ddlTowns" runat="server" SelectionMode="Multiple" Rows="3" />
    <asp:HiddenField ID="hidTowns" runat="server" />
    <label>Price</label>
    <rv:DualDropDown ID="ddlPrices" runat="server" />
    <label>Sort by</label>
    <asp:DropDownList ID="ddlSortBy" runat="server" />
    <asp:DropDownList ID="ddlSortDirection" runat="server" />
    <asp:LinkButton ID="lnkSearch" runat="server" OnClick="lnkSearch_Click">Search</asp:LinkButton>
</div>
