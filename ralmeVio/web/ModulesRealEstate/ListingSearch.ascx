<%@ Control Language="C#" Inherits="ListingsSearchBase" %>
<%@ Register TagPrefix="rv" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<div class="listing-search">
    <label>Town, zip, street or MLS#</label>
    <asp:TextBox ID="txtKeyword" runat="server" />
    <label>Type</label>
    <asp:DropDownList ID="ddlPropertyTypes" runat="server" />
    <label>County</label>
    <asp:DropDownList ID="ddlCounties" runat="server" />
    <label>Towns</label>
    <asp:DropDownList ID="ddlTowns" runat="server" />
    <asp:HiddenField ID="hidTowns" runat="server" />
    <label>Price</label>
    <rv:DualDropDown ID="ddlPrices" runat="server" />
    <label>Agent</label>
    <asp:TextBox ID="txtAgentsName" runat="server" />
    <label>Sort by</label>
    <asp:DropDownList ID="ddlSortBy" runat="server" />
    <asp:DropDownList ID="ddlSortDirection" runat="server" />
    <asp:LinkButton ID="lnkSearch" runat="server" OnClick="lnkSearch_Click">Search</asp:LinkButton>
    <asp:LinkButton ID="lnkSaveBuyersSearch" runat="server" OnClick="lnkSaveSearch_Click">Save search</asp:LinkButton>
    <label>MLS#</label>
    <asp:TextBox ID="txtMLS1" runat="server" />
    <asp:LinkButton ID="lnkSearchMLS" runat="server" OnClick="lnkSearchMLS_Click">Search by MLS#</asp:LinkButton>
    <script type="text/javascript">
        // The towns of the county chosen (the callback of ddlCounties answers "name|value||..."), into the towns
        // list the callback's context names (the element, by its id).
        function ReceiveServerData(arg, context) {
            var towns = typeof context === "string" ? document.getElementById(context) : context;
            if (!towns) return;
            towns.options.length = 0;
            var items = (arg || "").split("||");
            for (var i = 0; i < items.length; i++) {
                if (items[i] === "") continue;
                var parts = items[i].split("|");
                towns.options[towns.options.length] = new Option(parts[0], parts[1]);
            }
        }
    </script>
</div>
