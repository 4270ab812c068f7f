<%@ Control Language="C#" AutoEventWireup="true" CodeFile="FooterForgotPwd.ascx.cs" Inherits="TA_uc_FooterForgotPwd" %>
<asp:Label ID="Label1" runat="server"></asp:Label>
