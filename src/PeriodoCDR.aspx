<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.PeriodoCDR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PeriodoCDR</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtNombrePeriodo" runat="server" />
    </form>
</body>
</html>
