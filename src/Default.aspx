<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Gestor.Default" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lblCustomDefault" runat="server" />
    <ajaxToolkit:Accordion ID="PainelAvisos" runat="server" />
    <asp:PlaceHolder ID="phItem" runat="server" />
</asp:Content>
