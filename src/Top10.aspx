<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Top10" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Top10</title></head>
<body>
    <form id="form1" runat="server">
        <div id="bloqueCombitoyButtonPeriodoVQ" runat="server"></div>
        <asp:DropDownList ID="dllPeriodoVQ" runat="server" />
        <div id="div1" runat="server"></div>
        <asp:DropDownList ID="ddlPeriodo" runat="server" />
        <div id="div2" runat="server"></div>
        <div id="comisionesdiv" runat="server"></div>
    </form>
</body>
</html>
