<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Grid.ascx.cs" Inherits="Gestor.User_Controls.Grid" %>
<asp:SqlDataSource ID="dsDetalhe" runat="server" ConnectionString="<%$ ConnectionStrings:BDGESTOR %>" DataSourceMode="DataSet" OnSelecting="dsDetalhe_Selecting" />
<asp:GridView ID="gvDetalhe" runat="server" DataSourceID="dsDetalhe" DataKeyNames="COD" AutoGenerateColumns="true"
    OnSelectedIndexChanged="gvDetalhe_SelectedIndexChanged">
    <Columns>
        <asp:TemplateField HeaderText="Excluir">
            <ItemTemplate>
                <asp:CheckBox ID="chkExcluir" runat="server" />
            </ItemTemplate>
        </asp:TemplateField>
        <asp:CommandField ShowSelectButton="true" SelectText="Editar" ButtonType="Link" />
    </Columns>
    <EmptyDataTemplate>
        <asp:Label ID="lblNoResultsDetalhe" runat="server" Text="Nenhum item." />
    </EmptyDataTemplate>
</asp:GridView>
<div style="margin-top: 5px">
    <asp:ImageButton ID="imbDelete" runat="server" ImageUrl="~/imagens/botao_excluir.gif" AlternateText="Excluir marcados"
        ToolTip="Excluir os itens marcados" CausesValidation="false" OnClick="imbDelete_Click"
        OnClientClick="return confirm('Excluir os itens marcados?');" />
    Excluir os itens marcados
</div>
