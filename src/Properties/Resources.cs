namespace Gestor.Properties
{
    /// <summary>
    /// Textos fixos do sistema.
    /// </summary>
    public static class Resources
    {
        /// <summary>Conteúdo da página de teste SMS.aspx.</summary>
        public static string Relatorio
        {
            get { return "<p>Relatório de teste</p>"; }
        }

        /// <summary>
        /// Balancete impresso acima de cada boleto (BolCaixa.aspx.cs). {PROPRIEDADE} recebe a
        /// propriedade de mesmo nome do boleto (DadosBoleto); {ENDERECO} o endereço do sacado;
        /// {RECEITAS} e {DESPESAS} as linhas &lt;tr&gt; de 8 colunas montadas pela página.
        /// </summary>
        public static string Balancete
        {
            get { return BalanceteModelo; }
        }

        private const string BalanceteModelo = @"
<style type='text/css'>
    .balancete { width: 640px; border-collapse: collapse; border: solid 1px #000000; font-family: Calibri, Arial, sans-serif; font-size: 8pt; margin-bottom: 10px; }
    .balancete td { padding: 1px 4px; }
    .balancete .titulo { border-bottom: solid 1px #000000; font-size: 9pt; font-weight: bold; text-align: center; }
    .balancete .grupo { border: solid 1px #000000; font-weight: bold; background-color: #e8e8e8; }
    .style12 { width: 255px; }
    .style14 { width: 127px; }
    .style24 { width: 120px; }
</style>
<table class='balancete' cellspacing='0' cellpadding='0'>
    <thead>
        <tr>
            <td colspan='8' class='titulo'>{NOME_CEDENTE} &nbsp;-&nbsp; CNPJ {CNPJ_CEDENTE}</td>
        </tr>
        <tr>
            <td colspan='5'>Unidade: {ENDERECO}</td>
            <td colspan='2'>Vencimento: {VENCIMENTO}</td>
            <td class='style14'>Valor: {VALOR}</td>
        </tr>
        <tr>
            <td colspan='5'>Documento: {NUM_TITULO}</td>
            <td colspan='3'>Nosso número: {NOSSO_NUM}</td>
        </tr>
    </thead>
    <tbody>
        <tr>
            <td colspan='5' class='grupo style12'>RECEITAS</td>
            <td colspan='2' class='grupo style24'>VALOR (R$)</td>
            <td class='grupo style14'>&nbsp;</td>
        </tr>
        {RECEITAS}
    </tbody>
    <tbody>
        <tr>
            <td colspan='5' class='grupo style12'>DESPESAS</td>
            <td colspan='2' class='grupo style24'>VALOR (R$)</td>
            <td class='grupo style14'>&nbsp;</td>
        </tr>
        {DESPESAS}
    </tbody>
    <tfoot>
        <tr>
            <td colspan='8' style='border-top: solid 1px #000000;'>{OBSERVACAO}</td>
        </tr>
    </tfoot>
</table>";
    }
}
