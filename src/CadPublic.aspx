<%@ Page Title="Cadastro" Language="C#" MasterPageFile="~/Principal.master" AutoEventWireup="true" CodeBehind="CadPublic.cs" Inherits="Gestor.CadPublic" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:Panel ID="pnlCadastro" runat="server">
                <h2 style="margin: 5px 0">
                    <asp:Label ID="lbl_Titulo" runat="server" />
                </h2>
                <%-- O formulário (pnlMestre) é montado no código com MontaPainel e adicionado a pnlContent --%>
                <asp:UpdatePanel ID="pnlContent" runat="server" UpdateMode="Conditional">
                    <ContentTemplate>
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:ValidationSummary ID="vsSalvar" runat="server" ValidationGroup="salvarMestre" HeaderText="Preencha os campos obrigatórios." />
                <asp:Button ID="btnSalvar" runat="server" Text="Salvar" OnClick="btnSalvar_Click" ValidationGroup="salvarMestre" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
