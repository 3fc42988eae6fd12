<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="BolCaixa.aspx.cs" Inherits="Gestor.BolCaixa" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Boletos</title>
    <meta charset="utf-8" />
    <style type="text/css">
        @media print { .naoimprimir { display: none; } }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <ajaxToolkit:ToolkitScriptManager ID="tsm" runat="server" />
        <div class="naoimprimir" style="margin-bottom: 10px">
            <input type="button" value="Imprimir" onclick="window.print();" />
            <input type="button" value="Fechar" onclick="window.close();" />
        </div>
        <asp:UpdatePanel ID="upReport" runat="server">
            <ContentTemplate>
                <asp:Panel ID="pnlBoletos" runat="server">
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
