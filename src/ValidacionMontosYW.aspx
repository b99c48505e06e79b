<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ValidacionMontosYW" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ValidacionMontosYW</title></head>
<body>
    <form id="form1" runat="server">
        <button id="btnModals" runat="server"></button>
    </form>
</body>
</html>
