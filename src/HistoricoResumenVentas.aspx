<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.HistoricoResumenVentas" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>HistoricoResumenVentas</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
