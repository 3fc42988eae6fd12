<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Mestre.ascx.cs" Inherits="Gestor.User_Controls.Mestre" %>
<asp:Button ID="btnMestreAlvo" runat="server" Style="display: none" />
<asp:Panel ID="pnlCadastro" runat="server" CssClass="popup" Style="display: none">
    <asp:Label ID="lbl_Titulo" runat="server" />
    <asp:UpdatePanel ID="UpCadastroMestre" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Button ID="btnSalvar" runat="server" Text="Salvar" OnClick="btnSalvar_Click" ValidationGroup="salvarMestre" />
    <asp:Button ID="imgFecharMestre" runat="server" Text="Fechar" CausesValidation="false" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mpeCadastro" runat="server" TargetControlID="btnMestreAlvo" PopupControlID="pnlCadastro" CancelControlID="imgFecharMestre" BackgroundCssClass="modalBackground" />
