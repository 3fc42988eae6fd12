<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Export.aspx.cs" Inherits="Gestor.Export" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Exportar</title>
    <meta charset="utf-8" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:SqlDataSource ID="dsResultado" runat="server" ConnectionString="<%$ ConnectionStrings:BDGESTOR %>" DataSourceMode="DataSet" />
        <asp:GridView ID="gridExport" runat="server" DataSourceID="dsResultado" AutoGenerateColumns="true" />
    </form>
</body>
</html>
