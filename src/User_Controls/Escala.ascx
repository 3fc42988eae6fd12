<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Escala.ascx.cs" Inherits="Gestor.User_Controls.Escala" %>
<asp:UpdatePanel ID="upEscala" runat="server">
    <ContentTemplate>
        <div class="titulo_tela">
            <asp:Button ID="btnOcultaFMestre" runat="server" Text="-" CausesValidation="false" ToolTip="Ocultar/mostrar a escala" />
            <asp:Label ID="lbl_tituloFiltro" runat="server" Text="Escala de trabalho" Font-Bold="true" />
        </div>
        <ajaxToolkit:CollapsiblePanelExtender ID="cpeFiltroMestre" runat="server" TargetControlID="pnlEscala" CollapseControlID="btnOcultaFMestre" ExpandControlID="btnOcultaFMestre" SuppressPostBack="true" />
        <div class="Campos">
            <asp:Label ID="lb_data_ini" runat="server" Text="Data inicial:" AssociatedControlID="txt_data_ini" CssClass="descricao" />
            <asp:TextBox ID="txt_data_ini" runat="server" CssClass="valor" MaxLength="10" Width="90" />
            <ajaxToolkit:CalendarExtender ID="CE_dt_ini" runat="server" TargetControlID="txt_data_ini" PopupButtonID="txt_data_ini" Format="dd/MM/yyyy" />
            <ajaxToolkit:MaskedEditExtender ID="Mask_dt_ini" runat="server" TargetControlID="txt_data_ini" Mask="99/99/9999" MaskType="Date" MessageValidatorTip="false" />
        </div>
        <div class="Campos">
            <asp:Label ID="lb_data_fim" runat="server" Text="Data final:" AssociatedControlID="txt_data_fim" CssClass="descricao" />
            <asp:TextBox ID="txt_data_fim" runat="server" CssClass="valor" MaxLength="10" Width="90" />
            <ajaxToolkit:CalendarExtender ID="CE_dt_fim" runat="server" TargetControlID="txt_data_fim" PopupButtonID="txt_data_fim" Format="dd/MM/yyyy" />
            <ajaxToolkit:MaskedEditExtender ID="Mask_dt_fim" runat="server" TargetControlID="txt_data_fim" Mask="99/99/9999" MaskType="Date" MessageValidatorTip="false" />
        </div>
        <asp:Button ID="btnAtualizar" runat="server" Text="Atualizar" CausesValidation="false" />
        <asp:Panel ID="pnlEscala" runat="server" ScrollBars="Auto">
            <asp:SqlDataSource ID="dsResultadoEscala" runat="server" ConnectionString="<%$ ConnectionStrings:BDGESTOR %>" />
            <asp:GridView ID="gvDadosEscala" runat="server" DataSourceID="dsResultadoEscala" AutoGenerateColumns="true"
                OnRowDataBound="gvDadosEscala_RowDataBound" OnDataBound="gvDadosEscala_DataBound">
                <EmptyDataTemplate>Nenhum turno encontrado para o período.</EmptyDataTemplate>
            </asp:GridView>
            <p>
                <asp:Label ID="lblFeriados" runat="server" Text="Legenda:" Font-Bold="true" />
            </p>
            <asp:BulletedList ID="BulletedList1" runat="server">
                <asp:ListItem Text="Domingos: células em azul" />
                <asp:ListItem Text="Feriados: células em amarelo" />
            </asp:BulletedList>
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
