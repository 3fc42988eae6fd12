<%@ Page Language="C#" MasterPageFile="~/Principal.master" AutoEventWireup="true" CodeBehind="Home.aspx.cs" Inherits="Gestor.Home" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lblCustomHome" runat="server" />
    <p><a href="login.aspx">Entrar</a></p>
</asp:Content>
