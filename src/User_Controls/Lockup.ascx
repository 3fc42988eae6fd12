<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Lockup.ascx.cs" Inherits="Gestor.User_Controls.Lockup" %>
<asp:UpdatePanel ID="upContentLockup" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <div style="font-weight: bold; margin-bottom: 5px">
            <asp:Label ID="lblTituloLockup" runat="server" />
        </div>
        <asp:Panel ID="pnlPesquisaFiltroLockup" runat="server">
            <asp:UpdatePanel ID="upFiltro" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <asp:Label ID="lblPesquisa" runat="server" Text="Pesquisar:" AssociatedControlID="txtPesquisa" />
                    <asp:TextBox ID="txtPesquisa" runat="server" AutoPostBack="true" OnTextChanged="txtPesquisa_TextChanged" />
                    <asp:Button ID="btnPesquisar" runat="server" Text="Pesquisar" OnClick="btnFiltrar_Click" CausesValidation="false" />
                </ContentTemplate>
            </asp:UpdatePanel>
        </asp:Panel>
        <asp:UpdatePanel ID="upResultadoLockup" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:Panel ID="pnlresuldadoLockup" runat="server" ScrollBars="Auto" Style="max-height: 400px">
                    <asp:SqlDataSource ID="dsLockup" runat="server" ConnectionString="<%$ ConnectionStrings:BDGESTOR %>" DataSourceMode="DataSet" OnFiltering="dsLockup_Filtering">
                        <FilterParameters>
                            <asp:ControlParameter Name="busca" ControlID="txtPesquisa" PropertyName="Text" Type="String" ConvertEmptyStringToNull="false" />
                        </FilterParameters>
                    </asp:SqlDataSource>
                    <asp:GridView ID="gvLockup" runat="server" DataSourceID="dsLockup" DataKeyNames="COD" AutoGenerateColumns="true"
                        AllowPaging="true" PageSize="10" AllowSorting="true"
                        OnPageIndexChanging="gvLockup_PageIndexChanging" OnSorting="gvLockup_Sorting"
                        OnSelectedIndexChanged="lnkSelect_Click">
                        <Columns>
                            <asp:CommandField ShowSelectButton="true" SelectText="Selecionar" ButtonType="Link" />
                        </Columns>
                        <EmptyDataTemplate>Nenhum registro encontrado.</EmptyDataTemplate>
                    </asp:GridView>
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
    </ContentTemplate>
</asp:UpdatePanel>
