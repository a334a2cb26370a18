<%@ Page Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AdministrationPageBase" %>
