<%@ Page Title="Cadastro" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="CadastroMestreDetalheA.aspx.cs" Inherits="Gestor.CadastroMestreDetalheA" %>
<%@ Register Src="~/User_Controls/BarraFerramentas.ascx" TagPrefix="uc" TagName="BarraFerramentas" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpGeral" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <%-- Resultado: título, barra de ferramentas e grade --%>
            <asp:UpdatePanel ID="upResultadoMestre" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <asp:Panel ID="pnlHelpGrid" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px; max-width: 600px">
                        <div style="overflow: hidden">
                            <asp:Label ID="Label1" runat="server" Text="Ajuda" Font-Bold="true" />
                            <asp:ImageButton ID="imgFechar" runat="server" ImageUrl="~/imagens/botao_excluir.gif" AlternateText="Fechar" ToolTip="Fechar" CausesValidation="false" Style="float: right" />
                        </div>
                        <asp:Panel ID="pnlConteudoHelpGrid" runat="server">
                            <asp:Label ID="lblHelp" runat="server" />
                        </asp:Panel>
                    </asp:Panel>
                    <ajaxToolkit:ModalPopupExtender ID="mpeHelpGrid" runat="server" TargetControlID="btnHelp" PopupControlID="pnlHelpGrid"
                        CancelControlID="imgFechar" BackgroundCssClass="modalBackground" />
                    <h2 style="margin: 5px 0">
                        <asp:Label ID="lbl_TituloMestre" runat="server" />
                        <asp:Button ID="btnHelp" runat="server" Text="?" ToolTip="Ajuda" CausesValidation="false" />
                    </h2>
                    <asp:Label ID="lbl_tituloFiltro" runat="server" Text="Resultado da pesquisa" Font-Bold="true" />
                    <%-- Texto da pesquisa rápida: parâmetro do filtro da grade --%>
                    <asp:TextBox ID="txtPesquisa" runat="server" Visible="false" />
                    <uc:BarraFerramentas ID="UcBarraFerramenta" runat="server" TPCADASTRO="Detalhe" />
                    <asp:Panel ID="pnlresuldadoMestre" runat="server" ScrollBars="Auto">
                        <asp:SqlDataSource ID="dsResultadoMestre" runat="server" ConnectionString="<%$ ConnectionStrings:BDGESTOR %>" DataSourceMode="DataSet">
                            <FilterParameters>
                                <asp:ControlParameter Name="busca" ControlID="txtPesquisa" PropertyName="Text" Type="String" ConvertEmptyStringToNull="false" />
                            </FilterParameters>
                        </asp:SqlDataSource>
                        <asp:GridView ID="gvDadosMestre" runat="server" DataSourceID="dsResultadoMestre" DataKeyNames="COD" AutoGenerateColumns="true"
                            AllowSorting="true" AllowPaging="true" PageSize="20" ShowHeaderWhenEmpty="true" OnSelectedIndexChanged="gvDadosMestre_SelectedIndexChanged">
                            <Columns>
                                <asp:CommandField ShowSelectButton="true" SelectText="Selecionar" ButtonType="Link" />
                            </Columns>
                            <SelectedRowStyle BackColor="#DDEEFF" />
                            <EmptyDataTemplate>Nenhum registro encontrado.</EmptyDataTemplate>
                        </asp:GridView>
                    </asp:Panel>
                </ContentTemplate>
            </asp:UpdatePanel>

            <%-- Pesquisa avançada: os campos são criados no código dentro de upPesquisa --%>
            <asp:UpdatePanel ID="UpdatePesquisa" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <h3 style="margin: 5px 0">
                        <asp:Button ID="btnMinPesquisa" runat="server" Text="-" ToolTip="Mostrar/ocultar a pesquisa" CausesValidation="false" />
                        <asp:Label ID="lblTituloPesquisa" runat="server" Text="Pesquisa avançada" />
                    </h3>
                    <asp:Panel ID="pnlPesquisaFiltro" runat="server">
                        <asp:UpdatePanel ID="upPesquisa" runat="server" UpdateMode="Conditional">
                            <ContentTemplate>
                            </ContentTemplate>
                        </asp:UpdatePanel>
                    </asp:Panel>
                    <ajaxToolkit:CollapsiblePanelExtender ID="CollapsiblePanelExtender1" runat="server" TargetControlID="pnlPesquisaFiltro"
                        CollapseControlID="btnMinPesquisa" ExpandControlID="btnMinPesquisa" SuppressPostBack="true" />
                    <asp:Button ID="btnPesquisa" runat="server" Text="Pesquisar" OnClick="btnPesquisar_Click" CausesValidation="false" />
                    <asp:Button ID="btnFecharFiltro" runat="server" Text="Fechar" OnClick="btnFecharFiltro_Click" CausesValidation="false" />
                </ContentTemplate>
            </asp:UpdatePanel>

            <%-- Cadastro: o formulário é criado no código dentro de upcontet --%>
            <asp:UpdatePanel ID="UpCadastroMestre" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <asp:Panel ID="pnlHelpCadastro" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px; max-width: 600px">
                        <div style="overflow: hidden">
                            <asp:Label ID="lblTituloHelp" runat="server" Text="Ajuda" Font-Bold="true" />
                            <asp:ImageButton ID="btnFecherHelpCad" runat="server" ImageUrl="~/imagens/botao_excluir.gif" AlternateText="Fechar" ToolTip="Fechar" CausesValidation="false" Style="float: right" />
                        </div>
                        <asp:Panel ID="Panel2" runat="server">
                            <asp:Label ID="lblHelpCadastro" runat="server" />
                        </asp:Panel>
                    </asp:Panel>
                    <ajaxToolkit:ModalPopupExtender ID="mpeHelpCadastro" runat="server" TargetControlID="btnHelpCadastro" PopupControlID="pnlHelpCadastro"
                        CancelControlID="btnFecherHelpCad" BackgroundCssClass="modalBackground" />
                    <h3 style="margin: 10px 0 5px 0">
                        <asp:Label ID="lblCadastroMestre" runat="server" /><asp:Label ID="lblOperacaoMestre" runat="server" />
                        <asp:Button ID="btnHelpCadastro" runat="server" Text="?" ToolTip="Ajuda" CausesValidation="false" />
                    </h3>
                    <asp:Panel ID="pnlGeral" runat="server">
                        <asp:UpdatePanel ID="upcontet" runat="server" UpdateMode="Conditional">
                            <ContentTemplate>
                            </ContentTemplate>
                        </asp:UpdatePanel>
                    </asp:Panel>
                    <asp:ValidationSummary ID="ValidationSummary1" runat="server" ValidationGroup="salvarMestre" HeaderText="Preencha os campos obrigatórios:" />
                    <div style="margin: 5px 0">
                        <asp:Button ID="btnSalvarMestre" runat="server" Text="Salvar" OnClick="btnSalvarMestre_Click" ValidationGroup="salvarMestre" />
                        <asp:Button ID="btnFechar" runat="server" Text="Fechar" OnClick="btnFechar_Click" CausesValidation="false" />
                        <asp:Button ID="btnExcluirMestre" runat="server" Text="Excluir" CausesValidation="false" />
                    </div>
                    <asp:Panel ID="pnlOpcoes" runat="server">
                        <b>Opções</b>
                        <ul id="MenuOpcoes" runat="server">
                        </ul>
                    </asp:Panel>
                    <asp:Panel ID="pnlExcluir" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px">
                        <p><asp:Label ID="Label2" runat="server" Text="Exclusão" Font-Bold="true" /></p>
                        <p><asp:Label ID="lbl_mensagem" runat="server" Text="Deseja realmente excluir este registro?" /></p>
                        <asp:Button ID="btnSim" runat="server" Text="Sim" OnClick="btnExcluirMestre_Click" CausesValidation="false" />
                        <asp:Button ID="btnNão" runat="server" Text="Não" CausesValidation="false" />
                    </asp:Panel>
                    <ajaxToolkit:ModalPopupExtender ID="mpeEcluir" runat="server" TargetControlID="btnExcluirMestre" PopupControlID="pnlExcluir"
                        CancelControlID="btnNão" BackgroundCssClass="modalBackground" />
                    <%-- Detalhes: uma aba de grade por tabela detalhe (código) e os formulários dos itens (ucDetalhe{tabela}, código) --%>
                    <asp:UpdatePanel ID="upDetalhes" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <h3 style="margin: 10px 0 5px 0">
                                <asp:Label ID="lblTituloGridDetalhes" runat="server" />
                            </h3>
                            <asp:Panel ID="pnlresuldadoDetalhes" runat="server">
                                <asp:UpdatePanel ID="UpresuldadoDetalhes" runat="server" UpdateMode="Conditional">
                                    <ContentTemplate>
                                    </ContentTemplate>
                                </asp:UpdatePanel>
                            </asp:Panel>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </ContentTemplate>
            </asp:UpdatePanel>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
