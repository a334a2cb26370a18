<%@ Control Language="C#" %>
<div class="poc agent">
  <span class="name"><%# Eval("FullName") %></span>
  <asp:Repeater ID="rptEmails" runat="server" DataSource='<%# Eval("Emails") %>'>
    <ItemTemplate><a class="email" href='mailto:<%# Eval("EmailAddress") %>'><%# Eval("EmailAddress") %></a></ItemTemplate>
  </asp:Repeater>
</div>
