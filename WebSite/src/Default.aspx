<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Default.aspx.cs" Inherits="_Default" %>
<%@ Register Src="FooterForgotPwd.ascx" TagName="FooterForgotPwd" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Default</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:FooterForgotPwd ID="FooterForgotPwd1" runat="server" />
    </form>
</body>
</html>
