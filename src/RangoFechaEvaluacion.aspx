<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.RangoFechaEvaluacionPedidos" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>RangoFechaEvaluacion</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
