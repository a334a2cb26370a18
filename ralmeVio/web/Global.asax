<%@ Application Language="C#" Inherits="ralmeVio.Web.Global" %>
