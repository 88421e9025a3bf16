<%@ Application Inherits="Shopping_And_Bidding.MvcApplication" Language="C#" %>
