<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="UcUpload.ascx.cs" Inherits="Gestor.User_Controls.UcUpload" %>
<asp:Button ID="btnAlvoUpload" runat="server" Style="display: none" CausesValidation="false" />
<asp:Panel ID="pnlUpload" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px; min-width: 350px">
    <p><asp:Label ID="lbl_tituloUP" runat="server" Text="Enviar arquivo" Font-Bold="true" /></p>
    <asp:UpdatePanel ID="pnlContentUp" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <ajaxToolkit:AsyncFileUpload ID="UpFile" runat="server" OnUploadedComplete="UpFile_UploadedCompleteFile" OnUploadedFileError="UpFile_UploadedFileError" />
            <asp:Image ID="imgLoading" runat="server" ImageUrl="~/imagens/aguarde.gif" AlternateText="Enviando..." Style="display: none" />
            <p><asp:Label ID="lblAviso" runat="server" Text="Escolha o arquivo, aguarde o envio e clique em Concluído." /></p>
            <asp:Button ID="btnConcluido" runat="server" Text="Concluído" OnClick="btntConcluido_Click" CausesValidation="false" />
            <asp:Button ID="btnCancelarUpload" runat="server" Text="Cancelar" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mpeUpload" runat="server" TargetControlID="btnAlvoUpload" PopupControlID="pnlUpload"
    CancelControlID="btnCancelarUpload" BackgroundCssClass="modalBackground" />
