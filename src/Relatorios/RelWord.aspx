<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RelWord.aspx.cs" Inherits="Gestor.Relatorios.RelWord" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Relatório</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
