<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.syriVoAgentWebsiteModuleBase" %>
<div class="agent-website-profile">
  <img src='<%= ResolveUrl(string.IsNullOrEmpty((string)ralmeVio.Data.Utils.GetValue(CurrentAgent, "MediaUrl")) ? "~/images/white.jpg" : (string)ralmeVio.Data.Utils.GetValue(CurrentAgent, "MediaUrl")) %>' alt="" />
  <h1 class="name"><%= ralmeVio.Data.Utils.GetValue(CurrentAgent, "Name") %></h1>
  <p class="title"><%= ralmeVio.Data.Utils.GetValue(CurrentAgent, "Title") %></p>
  <p class="phone"><%= ralmeVio.Data.Utils.GetValue(CurrentAgent, "OfficePhone") %></p>
  <p class="email"><%= ralmeVio.Data.Utils.GetValue(CurrentAgent, "OfficeEmail") %></p>
  <div class="bio"><%= ralmeVio.Data.Utils.GetValue(CurrentAgent, "Description") %></div>
</div>
