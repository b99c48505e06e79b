<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.atc" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>atc</title></head>
<body>
    <form id="form1" runat="server">
        <%= Documento %> <%= Nombre_Completo %>
        <input type="text" id="txtEmail" runat="server" />
        <textarea id="Detalle" runat="server"></textarea>
        <button id="btnSend2" runat="server">Enviar</button>
    </form>
</body>
</html>
