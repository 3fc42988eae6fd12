<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MailAuto.aspx.cs" Inherits="Gestor.MailAuto" EnableSessionState="false" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>E-mails automáticos</title>
</head>
<body>
    <form id="form1" runat="server">
    <p>Envio de e-mails automáticos processado.</p>
    </form>
</body>
</html>
