<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="BarraFerramentas.ascx.cs" Inherits="Gestor.User_Controls.BarraFerramentas" %>
<asp:Panel ID="pnlBarraFerramentas" runat="server" DefaultButton="btnPesquisar" CssClass="barra_ferramentas" Style="margin: 5px 0">
    <asp:TextBox ID="txtPesquisa" runat="server" placeholder="Pesquisar..." ToolTip="Texto para pesquisar em todas as colunas" />
    <asp:Button ID="btnPesquisar" runat="server" Text="Pesquisar" OnClick="btnPesquisar_Click" CausesValidation="false" />
    <asp:Button ID="btnFiltro" runat="server" Text="Pesquisa avançada" OnClick="btnFiltro_Click" CausesValidation="false" />
    <asp:Button ID="btnLimpar" runat="server" Text="Limpar pesquisa" OnClick="btnLimpar_Click" CausesValidation="false" />
    <asp:Button ID="btnExportar" runat="server" Text="Exportar para Excel" OnClick="btnExportar_Click" CausesValidation="false" />
    <asp:Button ID="btnNovoMestre" runat="server" Text="Novo" OnClick="btnNovo_Click" CausesValidation="false" />
</asp:Panel>
