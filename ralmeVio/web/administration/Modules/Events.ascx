<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AdministrationEventsModule" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="ralmeVio.DataCore" %>
<%@ Import Namespace="ralmeVio.Data.DataContext" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (EventId != 0)
        {
            CheckInitialized();
            rptEvents.DataSource = new[] { currentEvent };
        }
        else
            rptEvents.DataSource = Factory<calviNoDataContext>.GetTable<ralmeVio.Event>().Filter(ViewEventsCriteria).OrderBy(ev => ev.StartDate).ToList();
        rptEvents.DataBind();
    }
</script>
<div class="events">
    <% if (ShowTitle == true) { %><h2><%= ModuleTitle %></h2><% } %>
    <asp:Repeater ID="rptEvents" runat="server">
        <ItemTemplate>
            <div class="event">
                <a href='?EventId=<%# Eval("Id") %>'><%# ralmeVio.Web.syriVoResourceManager.GetString("EventType", Eval("Type").ToString()) %></a>
                <%# Eval("StartDate", "{0:d}") %> <%# Eval("Time") %> <%# Eval("Location") %> <%# Eval("Description") %>
            </div>
        </ItemTemplate>
    </asp:Repeater>
</div>
