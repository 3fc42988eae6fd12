<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="MestreDetalhe.ascx.cs" Inherits="Gestor.User_Controls.MestreDetalhe" %>
<%@ Register Src="~/User_Controls/Detalhes.ascx" TagPrefix="uc" TagName="Detalhes" %>
<asp:Panel ID="pnlGeral" runat="server">
    <h2 style="margin: 5px 0">
        <asp:Label ID="lbl_Titulo" runat="server" />
    </h2>
    <%-- O formulário (pnlMestre) é criado no código a partir de TabelaMestre e adicionado a pnlContent --%>
    <asp:UpdatePanel ID="pnlContent" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:ValidationSummary ID="vsSalvar" runat="server" ValidationGroup="salvar" HeaderText="Preencha os campos obrigatórios." />
    <div style="margin-top: 5px">
        <asp:Button ID="btnSalvar" runat="server" Text="Salvar" ValidationGroup="salvar" />
        <asp:Button ID="btnNovo" runat="server" Text="Novo" CausesValidation="false" />
        <asp:Button ID="btnExcluir" runat="server" Text="Excluir" CausesValidation="false" />
    </div>
    <uc:Detalhes ID="CadDetalhe" runat="server" connectionString="<%$ ConnectionStrings:BDGESTOR %>" />
</asp:Panel>
<asp:Panel ID="pnlExcluir" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px">
    <p><asp:Label ID="Label2" runat="server" Text="Exclusão" Font-Bold="true" /></p>
    <p><asp:Label ID="lbl_mensagem" runat="server" Text="Deseja realmente excluir este registro?" /></p>
    <asp:Button ID="btnSim" runat="server" Text="Sim" CausesValidation="false" />
    <asp:Button ID="btnNão" runat="server" Text="Não" CausesValidation="false" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mpeEcluir" runat="server" TargetControlID="btnExcluir" PopupControlID="pnlExcluir"
    CancelControlID="btnNão" BackgroundCssClass="modalBackground" />
