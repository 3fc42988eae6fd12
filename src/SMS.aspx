<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SMS.aspx.cs" Inherits="Gestor.SMS" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Relatório</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblteste" runat="server" />
    </form>
</body>
</html>
