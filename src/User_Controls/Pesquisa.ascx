<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Pesquisa.ascx.cs" Inherits="Gestor.User_Controls.Pesquisa" %>
<%-- Abre a pesquisa no navegador; o código também a abre com Show() (mpePesquisa.Show()) --%>
<asp:Button ID="btnAbrirPesquisa" runat="server" Text="Pesquisar" CausesValidation="false" />
<asp:Panel ID="pnlContentPesquisa" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px; min-width: 500px">
    <div style="overflow: hidden; margin-bottom: 5px">
        <asp:Label ID="lblTituloPesquisa" runat="server" Font-Bold="true" />
        <asp:ImageButton ID="imgFechar" runat="server" ImageUrl="~/imagens/botao_excluir.gif" AlternateText="Fechar" ToolTip="Fechar" CausesValidation="false" Style="float: right" />
    </div>
    <asp:Panel ID="pnlPesquisaFiltro" runat="server">
        <%-- Os campos de pesquisa são criados no código (CriaCampos) dentro de upPesquisa --%>
        <asp:UpdatePanel ID="upPesquisa" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Button ID="btnPesquisa" runat="server" Text="Pesquisar" OnClick="btnPesquisar_Click" CausesValidation="false" />
    </asp:Panel>
    <asp:UpdatePanel ID="upResultado" runat="server" UpdateMode="Conditional" Visible="false">
        <ContentTemplate>
            <asp:Label ID="lbl_tituloFiltro" runat="server" Text="Resultado da pesquisa" Font-Bold="true" />
            <asp:Panel ID="pnlresuldado" runat="server" ScrollBars="Auto" Style="max-height: 400px">
                <asp:SqlDataSource ID="dsResultado" runat="server" ConnectionString="<%$ ConnectionStrings:BDGESTOR %>" />
                <asp:GridView ID="gvDados" runat="server" DataSourceID="dsResultado" DataKeyNames="COD" AutoGenerateColumns="true"
                    OnSelectedIndexChanged="gvDados_SelectedIndexChanged">
                    <Columns>
                        <asp:CommandField ShowSelectButton="true" SelectText="Visualizar" ButtonType="Link" />
                    </Columns>
                    <SelectedRowStyle BackColor="#DDEEFF" />
                    <EmptyDataTemplate>Nenhum registro encontrado.</EmptyDataTemplate>
                </asp:GridView>
            </asp:Panel>
            <asp:Button ID="btnExportar" runat="server" Text="Exportar para Excel" OnClick="btnExportar_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mpePesquisa" runat="server" TargetControlID="btnAbrirPesquisa" PopupControlID="pnlContentPesquisa"
    CancelControlID="imgFechar" BackgroundCssClass="modalBackground" />
<%-- Visualização do registro: o formulário Detalhes é carregado no código (ucDetalhe) dentro de upCadastro --%>
<asp:UpdatePanel ID="upCadastro" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
    </ContentTemplate>
</asp:UpdatePanel>
