<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="CadastroItens.ascx.cs" Inherits="Gestor.User_Controls.CadastroItens" %>
<h2 style="margin: 5px 0">Itens do orçamento</h2>
<asp:Panel ID="pnlContent" runat="server">
    <%-- O formulário (pnlMestre) é criado no código e adicionado a upcontet --%>
    <asp:UpdatePanel ID="upcontet" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Panel>
<asp:Panel ID="pnlresuldado" runat="server" ScrollBars="Auto">
    <asp:SqlDataSource ID="dsResultado" runat="server" ConnectionString="<%$ ConnectionStrings:BDGESTOR %>" />
    <asp:GridView ID="gvDados" runat="server" DataSourceID="dsResultado" DataKeyNames="COD" AutoGenerateColumns="true"
        OnSelectedIndexChanged="gvDados_SelectedIndexChanged">
        <Columns>
            <asp:CommandField ShowSelectButton="true" SelectText="Selecionar" ButtonType="Link" />
        </Columns>
        <SelectedRowStyle BackColor="#DDEEFF" />
        <EmptyDataTemplate>Nenhum item encontrado.</EmptyDataTemplate>
    </asp:GridView>
</asp:Panel>
