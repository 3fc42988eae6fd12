<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="LembrarSenha.ascx.cs" Inherits="Gestor.User_Controls.LembrarSenha" %>
<asp:Panel ID="pnlCadastro" runat="server" CssClass="popup">
    <asp:Label ID="lbl_Titulo" runat="server" Text="Lembrar senha" />
    <asp:ImageButton ID="imgFechar" runat="server" ImageUrl="~/imagens/botao_excluir.gif" CausesValidation="false" AlternateText="Fechar" />
    <div>
        <asp:Label ID="Label2" runat="server" AssociatedControlID="txtEmail" Text="Informe seu e-mail:" />
        <asp:TextBox ID="txtEmail" runat="server" ValidationGroup="LembrarSenha" />
        <asp:RequiredFieldValidator ID="reqCpfCnpj" runat="server" ControlToValidate="txtEmail" ErrorMessage="Informe seus dados." Text="*" ValidationGroup="LembrarSenha" />
    </div>
    <asp:ValidationSummary ID="ValidationSummary1" runat="server" ValidationGroup="LembrarSenha" />
    <asp:Button ID="btnEnviar" runat="server" Text="Enviar" OnClick="btnEnviar_Click" ValidationGroup="LembrarSenha" />
</asp:Panel>
