<%@ Page Language="C#" Inherits="ralmeVio.Web.PageBase" %>
