<%@ Page Title="Emissão de Boletos" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="GeraBoleto.aspx.cs" Inherits="Gestor.GeraBoleto" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpCadastro" runat="server">
        <ContentTemplate>
            <div class="titulo_tela">
                <asp:Button ID="btnMinCadastro" runat="server" Text="-" CausesValidation="false" ToolTip="Recolher/expandir" />
                <asp:Label ID="lbl_Titulo" runat="server" Text="Emissão de Boletos" Font-Bold="true" />
            </div>
            <ajaxToolkit:CollapsiblePanelExtender ID="CollapsiblePanelExtender2" runat="server" TargetControlID="pnlCadastro" CollapseControlID="btnMinCadastro" ExpandControlID="btnMinCadastro" SuppressPostBack="true" />
            <asp:Panel ID="pnlCadastro" runat="server">
                <p>
                    <asp:Label ID="Label4" runat="server" Text="Informe o apartamento, a competência e o vencimento dos boletos." />
                </p>
                <div class="Campos">
                    <asp:Label ID="Label2" runat="server" Text="Apartamento:" AssociatedControlID="ddlApartantos" />
                    <asp:DropDownList ID="ddlApartantos" runat="server">
                        <asp:ListItem Text="Todos" Value="" />
                    </asp:DropDownList>
                </div>
                <div class="Campos">
                    <asp:Label ID="Label1" runat="server" Text="Competência (MM/aaaa):" AssociatedControlID="txtCompetencia" />
                    <asp:TextBox ID="txtCompetencia" runat="server" MaxLength="7" Width="80" AutoPostBack="true" OnTextChanged="txtCompetencia_TextChanged" />
                    <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtCompetencia" Format="MM/yyyy" />
                    <asp:RequiredFieldValidator ID="reqComp" runat="server" ControlToValidate="txtCompetencia" ErrorMessage="Informe a competência." Text="*OBRIGATÓRIO" ValidationGroup="Gerar" Display="Dynamic" />
                </div>
                <div class="Campos">
                    <asp:Label ID="Label3" runat="server" Text="Vencimento (dd/mm/aaaa):" AssociatedControlID="txtVencimento" />
                    <asp:TextBox ID="txtVencimento" runat="server" MaxLength="10" Width="90" />
                    <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtVencimento" Format="dd/MM/yyyy" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtVencimento" ErrorMessage="Informe o vencimento." Text="*OBRIGATÓRIO" ValidationGroup="Gerar" Display="Dynamic" />
                </div>
                <div class="Campos">
                    <asp:Label ID="Label7" runat="server" Text="2ª via:" AssociatedControlID="chkSegVia" />
                    <asp:CheckBox ID="chkSegVia" runat="server" />
                    <asp:Label ID="Label8" runat="server" Text="Balancete:" AssociatedControlID="chkBalancete" />
                    <asp:CheckBox ID="chkBalancete" runat="server" />
                    <asp:Label ID="lblcheck" runat="server" Text="Taxa extra:" AssociatedControlID="chkTaxa" />
                    <asp:CheckBox ID="chkTaxa" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" />
                </div>
                <asp:Panel ID="pnlTaxa" runat="server" Visible="false" CssClass="Campos">
                    <asp:Label ID="Label5" runat="server" Text="Valor da taxa:" AssociatedControlID="txtValor" />
                    <asp:TextBox ID="txtValor" runat="server" Width="90" />
                    <asp:Label ID="Label6" runat="server" Text="Motivo:" AssociatedControlID="txtObs" />
                    <asp:TextBox ID="txtObs" runat="server" Width="300" />
                </asp:Panel>
            </asp:Panel>
            <asp:Button ID="btnGerar" runat="server" Text="Gerar" OnClick="btnGerar_Click" ValidationGroup="Gerar" />
            <asp:Panel ID="pnlBoleto" runat="server">
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
