<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.Estadisticas" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Estad_sticas</title></head>
<body>
    <form id="form1" runat="server">
        <div id="Div1" runat="server"></div>
        <asp:Label ID="Label1" runat="server" />
        <asp:DropDownList ID="idTablaDeCalificacion" runat="server" />
    </form>
</body>
</html>
