<%@ Page Language="C#" MasterPageFile="~/Principal.master" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="Gestor.Login" %>
<%@ Register Src="~/User_Controls/LembrarSenha.ascx" TagPrefix="uc" TagName="LembrarSenha" %>
<%@ Register Src="~/User_Controls/Mestre.ascx" TagPrefix="uc" TagName="Mestre" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:Label ID="Label3" runat="server" Text="Acesso ao sistema" />
            <img id="imgLogo" runat="server" alt="" src="imagens/semImagem.jpg" />
            <asp:Login ID="LoginUser" runat="server" OnAuthenticate="LoginUser_Authenticate" FailureText="Login ou senha inválidos.">
                <LayoutTemplate>
                    <div>
                        <asp:Label ID="UserNameLabel" runat="server" AssociatedControlID="UserName" Text="Login:" />
                        <asp:TextBox ID="UserName" runat="server" />
                    </div>
                    <div>
                        <asp:Label ID="PasswordLabel" runat="server" AssociatedControlID="Password" Text="Senha:" />
                        <asp:TextBox ID="Password" runat="server" TextMode="Password" />
                    </div>
                    <div class="falhaLogin"><asp:Literal ID="FailureText" runat="server" EnableViewState="false" /></div>
                    <asp:Button ID="LoginButton" runat="server" CommandName="Login" Text="Entrar" />
                    <asp:LinkButton ID="lnkLembrarSenha" runat="server" OnClick="lnkLembrarSenha_Click" CausesValidation="false" Text="Esqueci minha senha" />
                    <asp:Button ID="btnCadastro" runat="server" Visible="false" OnClick="lnkCriarConta_Click" CausesValidation="false" Text="Criar conta" />
                </LayoutTemplate>
            </asp:Login>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Button ID="btnLembrarAlvo" runat="server" Style="display: none" />
    <asp:Panel ID="pnlLembrar" runat="server" Style="display: none">
        <uc:LembrarSenha ID="ucLembrarSenha" runat="server" />
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="mpeLembrar" runat="server" TargetControlID="btnLembrarAlvo" PopupControlID="pnlLembrar" BackgroundCssClass="modalBackground" />
    <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
            <uc:Mestre ID="CadastroUser" runat="server" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
