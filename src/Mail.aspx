<%@ Page Title="Enviar e-mail" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Mail.aspx.cs" Inherits="Gestor.Mail" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="upMail" runat="server">
        <ContentTemplate>
            <div class="titulo_tela">
                <asp:Button ID="btnMinCadastro" runat="server" Text="-" CausesValidation="false" ToolTip="Recolher/expandir" />
                <asp:Label ID="lbl_Titulo" runat="server" Text="Enviar e-mail" Font-Bold="true" />
            </div>
            <ajaxToolkit:CollapsiblePanelExtender ID="CollapsiblePanelExtender2" runat="server" TargetControlID="pnlCadastro" CollapseControlID="btnMinCadastro" ExpandControlID="btnMinCadastro" SuppressPostBack="true" />
            <asp:Panel ID="pnlCadastro" runat="server">
                <asp:UpdatePanel ID="upcontet" runat="server">
                    <ContentTemplate>
                        <div class="Campos">
                            <asp:Label ID="Label1" runat="server" Text="Para:" AssociatedControlID="txtDestinatario" CssClass="descricao" />
                            <asp:TextBox ID="txtDestinatario" runat="server" CssClass="valor" Width="400" />
                            <asp:RequiredFieldValidator ID="rfvDestinatario" runat="server" ControlToValidate="txtDestinatario" ErrorMessage="Informe o destinatário." Text="*OBRIGATÓRIO" ValidationGroup="EnviarMail" Display="Dynamic" CssClass="obrigatorio" />
                        </div>
                        <div class="Campos">
                            <asp:Label ID="Label3" runat="server" Text="Cópia:" AssociatedControlID="txtCopia" CssClass="descricao" />
                            <asp:TextBox ID="txtCopia" runat="server" CssClass="valor" Width="400" />
                        </div>
                        <div class="Campos">
                            <asp:Label ID="Label2" runat="server" Text="Assunto:" AssociatedControlID="txtAssunto" CssClass="descricao" />
                            <asp:TextBox ID="txtAssunto" runat="server" CssClass="valor" Width="400" />
                        </div>
                        <div class="Campos">
                            <asp:Label ID="Label4" runat="server" Text="Mensagem:" AssociatedControlID="txtMensagem" CssClass="descricao" />
                            <asp:TextBox ID="txtMensagem" runat="server" CssClass="valor" TextMode="MultiLine" Rows="10" Width="400" />
                        </div>
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:Button ID="btnEnviar" runat="server" Text="Enviar" OnClick="btnEnviar_Click" ValidationGroup="EnviarMail" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
