<%@ Application Inherits="Restful.WCFService.Global" Language="C#" %>
