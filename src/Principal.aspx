<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Principal" %>
<%@ Register Src="~/ViewSwitcher.ascx" TagPrefix="uc" TagName="ViewSwitcher" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Principal</title></head>
<body>
    <form id="form1" runat="server">
        <uc:ViewSwitcher runat="server" />
    </form>
</body>
</html>
