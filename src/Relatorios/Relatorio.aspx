<%@ Page Title="Relatório" Language="C#" MasterPageFile="~/ReportMaster.Master" AutoEventWireup="true" CodeBehind="Relatorio.aspx.cs" Inherits="Gestor.Relatorios.Relatorio" %>
<%@ Register Src="~/User_Controls/Lockup.ascx" TagPrefix="uc" TagName="Lockup" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%-- Popup de parâmetros: aberto pelo servidor (mpeParametros.Show()) quando o relatório tem parâmetros. --%>
    <asp:Button ID="btnAlvoParametros" runat="server" Style="display: none" CausesValidation="false" />
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <%-- Relatório de teste: tabelas.rdlc sobre ZTABELAS (btnRel_click). --%>
            <asp:Button ID="Button1" runat="server" Text="Relatório de teste (tabelas)" OnClick="btnRel_click" CausesValidation="false" />
            <asp:Panel ID="pnlDados" runat="server" CssClass="popup" Style="display: none; background: #fff; padding: 10px">
                <asp:Label ID="lbltitulo" runat="server" Text="Parâmetros do relatório: " Font-Bold="true" />
                <%-- Painel que recebe os campos montados por MontaPainelParametros (os lookups atualizam "pnlContent"). --%>
                <asp:UpdatePanel ID="pnlContent" runat="server" UpdateMode="Conditional">
                    <ContentTemplate>
                    </ContentTemplate>
                </asp:UpdatePanel>
                <%-- Lookup estático sem propriedades definidas (nenhum código o usa): fica invisível para não consultar o banco. --%>
                <asp:Panel ID="Panel1" runat="server" Visible="false">
                    <uc:Lockup ID="LokupParam" runat="server" />
                </asp:Panel>
                <div style="text-align: center; margin-top: 10px">
                    <asp:Button ID="btnConfirmar" runat="server" Text="Confirmar" OnClick="btnConfirmar_Click" ValidationGroup="Report" />
                    <asp:Button ID="btnCancelar" runat="server" Text="Cancelar" CausesValidation="false" />
                </div>
            </asp:Panel>
            <ajaxToolkit:ModalPopupExtender ID="mpeParametros" runat="server" TargetControlID="btnAlvoParametros" PopupControlID="pnlDados" CancelControlID="btnCancelar" BackgroundCssClass="modalBackground" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="upReport" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <rsweb:ReportViewer ID="ReportViewer1" runat="server" Visible="false" Width="100%" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
