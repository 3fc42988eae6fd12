<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MailAuto.aspx.cs" Inherits="Gestor.MailAuto" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>E-mails automáticos</title>
</head>
<body>
    <p>Envio de e-mails automáticos processado.</p>
</body>
</html>
