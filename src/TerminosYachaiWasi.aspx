<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.TerminosYachaiWasi" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>TerminosYachaiWasi</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
