<%@ Page Title="Retorno Bancário" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="RetornoRemessa.aspx.cs" Inherits="Gestor.Trans_Bancaria.RetornoRemessa" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpCadastro" runat="server">
        <ContentTemplate>
            <asp:Panel ID="pnlUpload" runat="server">
                <asp:Label ID="lbl_tituloUP" runat="server" Text="Arquivo de retorno bancário (CNAB240)" Font-Bold="true" />
                <div class="Campos">
                    <%-- Ao escolher o arquivo ele é enviado (UpFile_UploadedComplete guarda-o na sessão); depois clique em Concluído. --%>
                    <ajaxToolkit:AsyncFileUpload ID="UpFile" runat="server" OnUploadedComplete="UpFile_UploadedComplete" OnUploadedFileError="UpFile_UploadedFileError" />
                    <asp:Image ID="imgLoading" runat="server" ImageUrl="~/imagens/aguarde.gif" AlternateText="Enviando..." Style="display: none" />
                </div>
                <asp:Label ID="lblAviso" runat="server" Text="Escolha o arquivo de retorno, aguarde o envio e clique em Concluído." />
                <div>
                    <asp:Button ID="btnConcluido" runat="server" Text="Concluído" OnClick="btntConcluido_Click" />
                </div>
            </asp:Panel>
            <asp:Label ID="lbRetorno" runat="server" Text="Títulos do arquivo:" Font-Bold="true" />
            <asp:ListView ID="ListaRetorno" runat="server">
                <LayoutTemplate>
                    <table border="1" cellpadding="3" style="border-collapse: collapse">
                        <tr>
                            <th>Nosso número</th>
                            <th>Vencimento</th>
                            <th>Data do pagamento</th>
                            <th>Valor pago</th>
                            <th>Situação</th>
                        </tr>
                        <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
                    </table>
                </LayoutTemplate>
                <ItemTemplate>
                    <tr>
                        <td><%# Eval("NOSSONUMERO") %></td>
                        <td><%# Eval("VENCIMENTO", "{0:dd/MM/yyyy}") %></td>
                        <td><%# Eval("DATAPAGAMENTO", "{0:dd/MM/yyyy}") %></td>
                        <td><%# Eval("VALORPAGO", "{0:N2}") %></td>
                        <td><%# Eval("STATUS") %></td>
                    </tr>
                </ItemTemplate>
                <EmptyDataTemplate>
                    Nenhum título encontrado no arquivo.
                </EmptyDataTemplate>
            </asp:ListView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
