<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>MisComprasV2</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
