<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.DatosPedidoSN" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>DatosPedidoSN</title></head>
<body>
    <form id="form1" runat="server">
        <select id="selectTipoCliente" runat="server"></select>
        <select id="selectDepartamento" runat="server"></select>
        <select id="selectDistrito" runat="server"></select>
        <select id="selectYachayWasi" runat="server"></select>
    </form>
</body>
</html>
