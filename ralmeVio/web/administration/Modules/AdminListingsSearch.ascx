<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AdminListingsSearchBase" %>
<%@ Register TagPrefix="rv" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<div class="admin-listings-search">
  <div>
    <span id="spanMyListings" runat="server"><asp:LinkButton ID="lnkTabMyListings" runat="server" Text="My listings" CommandArgument="MyListings" OnCommand="ChangeTab" /></span>
    <span id="spanOfficeListings" runat="server"><asp:LinkButton ID="lnkTabOfficeListings" runat="server" Text="Office listings" CommandArgument="OfficeListings" OnCommand="ChangeTab" /></span>
    <span id="spanMLSSearch" runat="server"><asp:LinkButton ID="lnkTabMLSSearch" runat="server" Text="MLSSearch" CommandArgument="MLSSearch" OnCommand="ChangeTab" /></span>
    <span id="spanSearchById" runat="server"><asp:LinkButton ID="lnkTabSearchById" runat="server" Text="Search by MLS#" CommandArgument="SearchById" OnCommand="ChangeTab" /></span>
  </div>
  <div id="divSearchComplete" runat="server">
    <div>Counties <asp:DropDownList ID="ddlCounties" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dlCounties_SelectedIndexChanged" /></div>
    <div>Towns <asp:ListBox ID="ddlTowns" runat="server" SelectionMode="Multiple" /></div>
    <div>Zip <asp:TextBox ID="txtZip" runat="server" /></div>
    <div>Property type <asp:DropDownList ID="ddlPropertyTypes" runat="server" /></div>
    <div>Agents <asp:DropDownList ID="ddlAgents" runat="server" /></div>
    <div>Prices <rv:DualDropDown ID="ddlPrices" runat="server" /></div>
    <div>Sort by <asp:DropDownList ID="ddlSortBy" runat="server" /> <asp:DropDownList ID="ddlSortDirection" runat="server" /></div>
    <asp:Button ID="SearchButton" runat="server" Text="Search" OnClick="SearchButton_Click" />
  </div>
  <div id="divSearchById" runat="server">
    <asp:TextBox ID="txtMLS1" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS2" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS3" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS4" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS5" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS6" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS7" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS8" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS9" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS10" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS11" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS12" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS13" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS14" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS15" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS16" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS17" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS18" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS19" runat="server" Columns="10" />
    <asp:TextBox ID="txtMLS20" runat="server" Columns="10" />
    <asp:Button ID="lnkSearchMLS" runat="server" Text="Search" OnClick="lnkSearchMLS_Click" />
  </div>
</div>
