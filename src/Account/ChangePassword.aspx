<%@ Page Language="C#" MasterPageFile="~/Principal.master" AutoEventWireup="true" CodeBehind="ChangePassword.aspx.cs" Inherits="Gestor.Account.ChangePassword" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Alterar senha</h2>
    <div>
        <asp:Label ID="lblSenha" runat="server" AssociatedControlID="txtSenha" Text="Nova senha:" />
        <asp:TextBox ID="txtSenha" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="reqSenha" runat="server" ControlToValidate="txtSenha" ErrorMessage="Informe a nova senha." />
    </div>
    <div>
        <asp:Label ID="lblConfirma" runat="server" AssociatedControlID="txtConfirma" Text="Confirme a senha:" />
        <asp:TextBox ID="txtConfirma" runat="server" TextMode="Password" />
        <asp:CompareValidator ID="cmpSenha" runat="server" ControlToValidate="txtConfirma" ControlToCompare="txtSenha" ErrorMessage="As senhas não conferem." />
    </div>
    <asp:Button ID="btnSalvar" runat="server" Text="Salvar" OnClick="btnSalvar_Click" />
</asp:Content>
