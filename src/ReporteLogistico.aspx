<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ReporteLogistico" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ReporteLogistico</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtIDOP" runat="server" />
    </form>
</body>
</html>
