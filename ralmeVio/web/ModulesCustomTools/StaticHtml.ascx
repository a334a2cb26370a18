<%@ Control Language="C#" %>
<%@ Implements Interface="ralmeVio.Web.IHTMLContent" %>
<script runat="server">
    public string Content { get; set; }
</script>
<div class="static-html"><%= Content %></div>
