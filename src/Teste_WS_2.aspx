<%@ Page Title="Teste de Web Service" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Teste_WS_2.aspx.cs" Inherits="Gestor.TesteWs" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpGeral" runat="server">
        <ContentTemplate>
            <asp:UpdatePanel ID="upResultado" runat="server">
                <ContentTemplate>
                    <asp:Panel ID="pnlHelpGrid" runat="server" Style="display: none; background: #fff; border: 1px solid #888; padding: 10px; max-width: 600px">
                        <div style="overflow: hidden">
                            <asp:Label ID="Label1" runat="server" Text="Ajuda" Font-Bold="true" />
                            <asp:ImageButton ID="imgFechar" runat="server" ImageUrl="~/imagens/botao_excluir.gif" AlternateText="Fechar" ToolTip="Fechar" CausesValidation="false" Style="float: right" />
                        </div>
                        <asp:Panel ID="pnlConteudoHelpGrid" runat="server">
                            <asp:Label ID="lblHelp" runat="server" Text="Invoca o método 1 do web service 1 cadastrado e mostra a resposta do serviço." />
                        </asp:Panel>
                    </asp:Panel>
                    <ajaxToolkit:ModalPopupExtender ID="mpeHelpGrid" runat="server" TargetControlID="btnHelp" PopupControlID="pnlHelpGrid"
                        CancelControlID="imgFechar" BackgroundCssClass="modalBackground" />
                    <h2 style="margin: 5px 0">
                        <asp:Label ID="lbl_Titulo" runat="server" Text="Teste de Web Service" />
                        <asp:Button ID="btnHelp" runat="server" Text="?" ToolTip="Ajuda" CausesValidation="false" />
                    </h2>
                    <asp:Label ID="lbl_tituloFiltro" runat="server" Text="Chamada" Font-Bold="true" />
                    <div class="Campos">
                        <asp:Label ID="Label2" runat="server" Text="Endereço:" AssociatedControlID="txtEndereco" CssClass="descricao" />
                        <asp:TextBox ID="txtEndereco" runat="server" CssClass="valor" Width="400" />
                    </div>
                    <div class="Campos">
                        <asp:Label ID="Label3" runat="server" Text="Método:" AssociatedControlID="txtMetodo" CssClass="descricao" />
                        <asp:TextBox ID="txtMetodo" runat="server" CssClass="valor" Width="200" />
                    </div>
                    <div class="Campos">
                        <asp:Label ID="Label5" runat="server" Text="XML:" AssociatedControlID="txtXml" CssClass="descricao" />
                        <asp:TextBox ID="txtXml" runat="server" CssClass="valor" TextMode="MultiLine" Rows="8" Width="600" />
                    </div>
                    <asp:Button ID="btnInvocar" runat="server" Text="Invocar" OnClick="btnInvocar_Click" />
                    <div class="Campos">
                        <asp:Label ID="Label4" runat="server" Text="Resultado:" AssociatedControlID="txtResult" CssClass="descricao" />
                        <asp:TextBox ID="txtResult" runat="server" CssClass="valor" TextMode="MultiLine" Rows="12" Width="600" ReadOnly="true" />
                    </div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
