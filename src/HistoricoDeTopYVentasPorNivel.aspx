<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.HistoricoDeTopYVentasPorNivel" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>HistoricoDeTopYVentasPorNivel</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
