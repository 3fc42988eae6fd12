<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Detalhes.ascx.cs" Inherits="Gestor.User_Controls.Detalhes" %>
<asp:Button ID="btnAlvoDetalhe" runat="server" Style="display: none" CausesValidation="false" />
<asp:Panel ID="pnlDadosDetalhes" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px; min-width: 500px">
    <div style="overflow: hidden; margin-bottom: 5px">
        <asp:Label ID="lbl_tituloDetalhe" runat="server" Font-Bold="true" />
        <asp:ImageButton ID="imgFechar" runat="server" ImageUrl="~/imagens/botao_excluir.gif" AlternateText="Fechar" ToolTip="Fechar" CausesValidation="false" Style="float: right" />
    </div>
    <asp:UpdatePanel ID="pnlContentDetalhe" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:ValidationSummary ID="ValidationSummary1" runat="server" HeaderText="Preencha os campos obrigatórios:" />
    <asp:Panel ID="pnlBotes" runat="server" Style="margin-top: 5px">
        <asp:Button ID="btnSalvarDetalhe" runat="server" Text="Salvar" OnClick="btnSalvarDetalhe_Click" />
        <asp:Button ID="btnExcluirDetalhe" runat="server" Text="Excluir" OnClick="btnExcluirDetalhe_Click" CausesValidation="false" />
        <asp:Button ID="btnCancelarDetalhe" runat="server" Text="Cancelar" CausesValidation="false" />
    </asp:Panel>
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mpeDadosDetalhes" runat="server" TargetControlID="btnAlvoDetalhe" PopupControlID="pnlDadosDetalhes"
    CancelControlID="btnCancelarDetalhe" BackgroundCssClass="modalBackground" />
<asp:Button ID="btnAlvoExcluirDetalhe" runat="server" Style="display: none" CausesValidation="false" />
<asp:Panel ID="pnlExcluirDetalhe" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px">
    <p><asp:Label ID="Labelex" runat="server" Text="Exclusão" Font-Bold="true" /></p>
    <p><asp:Label ID="lbl_mensagemEx" runat="server" Text="Deseja realmente excluir este item?" /></p>
    <asp:Button ID="btnSimDetalhe" runat="server" Text="Sim" OnClick="btnExcluirSim_Click" CausesValidation="false" />
    <asp:Button ID="btnNaoDetalhe" runat="server" Text="Não" CausesValidation="false" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mpeEcluirDetalhe" runat="server" TargetControlID="btnAlvoExcluirDetalhe" PopupControlID="pnlExcluirDetalhe"
    CancelControlID="btnNaoDetalhe" BackgroundCssClass="modalBackground" />
