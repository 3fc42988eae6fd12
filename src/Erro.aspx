<%@ Page Language="C#" AutoEventWireup="true" Inherits="Gestor.Erro" EnableSessionState="false" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Erro</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Ocorreu um erro</h2>
        <asp:Label ID="lblerro" runat="server" />
        <p><a href="Default.aspx">Voltar</a></p>
    </form>
</body>
</html>
