<%@ Page Title="Relatório" Language="C#" MasterPageFile="~/ReportMaster.Master" AutoEventWireup="true" CodeBehind="RelatorioTela.aspx.cs" Inherits="Gestor.RelatorioTela" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <style type="text/css">
        @media print { .naoimprimir, .ajax__tab_header { display: none; } }
    </style>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="upRelatorio" runat="server">
        <ContentTemplate>
            <asp:Label ID="lbl_tituloFiltro" runat="server" Text="Relatório" CssClass="naoimprimir" Font-Bold="true" />
            <asp:Panel ID="pnlCadastro" runat="server">
                <asp:UpdatePanel ID="upcontet" runat="server" UpdateMode="Conditional">
                    <ContentTemplate>
                        <ajaxToolkit:TabContainer ID="TabRelatorio" runat="server" ActiveTabIndex="0">
                            <ajaxToolkit:TabPanel ID="tabParans" runat="server" HeaderText="Parâmetros">
                                <ContentTemplate>
                                    <asp:UpdatePanel ID="PnlParans" runat="server" UpdateMode="Conditional">
                                        <ContentTemplate>
                                            <%-- Recebe os campos de parâmetro montados no código (os lookups atualizam "PnlCamposParametros"). --%>
                                            <asp:UpdatePanel ID="PnlCamposParametros" runat="server" UpdateMode="Conditional">
                                                <ContentTemplate>
                                                </ContentTemplate>
                                            </asp:UpdatePanel>
                                            <asp:ValidationSummary ID="ValidationSummary1" runat="server" ValidationGroup="Gerar" HeaderText="Preencha os campos obrigatórios:" />
                                            <asp:Button ID="btnGerar" runat="server" Text="Gerar" OnClick="btnGerar_Click" ValidationGroup="Gerar" />
                                        </ContentTemplate>
                                    </asp:UpdatePanel>
                                </ContentTemplate>
                            </ajaxToolkit:TabPanel>
                            <ajaxToolkit:TabPanel ID="tabRelPrint" runat="server" HeaderText="Relatório">
                                <ContentTemplate>
                                    <asp:Panel ID="PnlRelatorio" runat="server">
                                        <input type="button" id="btnPrint" runat="server" value="Imprimir" class="naoimprimir" onclick="window.print();" />
                                        <asp:Label ID="lblRel" runat="server" />
                                    </asp:Panel>
                                </ContentTemplate>
                            </ajaxToolkit:TabPanel>
                        </ajaxToolkit:TabContainer>
                    </ContentTemplate>
                </asp:UpdatePanel>
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
