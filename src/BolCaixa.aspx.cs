/*
 * Builds a printable page of bank payment slips from request parameters. Page_Load reads the
 * filters and flags and hands them to GerarBoletos. GerarBoletos takes slip data from the session
 * or from a filtered query, optionally fills a balance-sheet HTML template for each slip, and adds
 * one BoletoBancario control per slip to pnlBoletos, followed by a page break. The revenue and
 * expense rows of the balance sheet are built once and shared by every slip. Any exception,
 * including rejected filter values, is caught and shown as a message through a BaseMaster bound to
 * this page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using BoletoNet;
using Gestor.Classes;
using System.Reflection;
using Gestor.Properties;


namespace Gestor
{
    public class BolCaixa : System.Web.UI.Page
    {
        protected global::System.Web.UI.UpdatePanel upReport;
        /// <summary>
        /// Receives, in order and for each slip, its balance-sheet label, the slip control and a
        /// page-break panel.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel pnlBoletos;

        //string connec para database
        string CONNECTIONSTRING = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();


        protected void Page_Load(object sender, EventArgs e)
        {
            //receber parametros de outro aquivo
            try
            {
                string comp = Request["comp"]; //competencia passado pelo o Post
                string Ap = Request["ap"];//ap passado pelo post
                string Venc = Request["venc"];//venc passado pelo post
                string Acordo = Request["acordo"];//Acordo passado pelo post
                // bool.Parse accepts only "true" or "false" in any letter case; a missing segvia
                // or balancete parameter makes it throw, and the catch below shows that message
                // instead of generating slips.
                bool Via2 = bool.Parse(Request["segvia"]);//2 via passado pelo post direto no page funcionou oo
                bool Balancete = bool.Parse(Request["balancete"]);

                //chamar funcao
                GerarBoletos(comp, Ap, Venc, Acordo, Via2, Balancete);


            }
            catch (Exception ex)
            {
                // A fresh BaseMaster is used only to send the message; setting Page gives
                // HandlerMessage the page to display on.
                BaseMaster bm = new BaseMaster();
                bm.Page = this.Page;
                bm.HandlerMessage(ex.Message);
            }
        }

        //aceita somente letras, numeros e separadores de data nos filtros
        private static string ValorSeguro(string valor)
        {
            // A double hyphen is rejected even though single hyphens pass the character check
            // below, so "12-34" is returned but "12--34" throws.
            if (valor.Contains("--"))
            {
                throw new ArgumentException("Parâmetro inválido.");
            }
            foreach (char ch in valor)
            {
                // Any other character, including spaces and quotes, throws ArgumentException;
                // callers only pass non-empty values, checked with IsNullOrEmpty first.
                if (!char.IsLetterOrDigit(ch) && ch != '/' && ch != '-' && ch != '.')
                {
                    throw new ArgumentException("Parâmetro inválido.");
                }
            }
            return valor;
        }

        /// <summary>
        /// Slips are rendered in list order; Page_Load always passes all six arguments, so the
        /// defaults apply only to other callers.
        /// </summary>
        protected void GerarBoletos(string competencia, string Ap, string Venc, string Acordo = "", bool Via2 = false, bool Balancete = true)
        {
            try
            {
                List<Classes.DadosBoleto> boletos;

                //recurso para não perder os boletos atualizados
                if (Session["BOLETOS"] != null)
                {
                    // A list already in session takes precedence over the request filters: no
                    // query runs, and competencia, Ap, Venc and Acordo do not narrow it.
                    boletos = (List<Classes.DadosBoleto>)Session["BOLETOS"];
                }
                else
                {
                    //parametros extras
                    string parametros = "";
                    // Each non-empty filter adds a quoted AND clause after passing ValorSeguro; an
                    // empty filter adds nothing, so with no filters parametros stays empty.
                    parametros += string.IsNullOrEmpty(competencia) ? "" : string.Format(" AND COMPETENCIA = '{0}' ", ValorSeguro(competencia));
                    parametros += string.IsNullOrEmpty(Ap) ? "" : string.Format(" AND COD_AP = '{0}' ", ValorSeguro(Ap));
                    // Venc is parsed with DateTime.Parse under the current culture and rewritten
                    // as eight yyyyMMdd digits before the check; an unparseable date throws
                    // FormatException.
                    parametros += string.IsNullOrEmpty(Venc) ? "" : string.Format(" AND VENCIMENTO = '{0}' ", ValorSeguro(DateTime.Parse(Venc).ToString("yyyyMMdd")));
                    parametros += string.IsNullOrEmpty(Acordo) ? "" : string.Format(" AND ACORDO = '{0}' ", ValorSeguro(Acordo));


                    //chamar metodos da classe DadosBoletos
                    boletos = new DadosBoleto().Get_Boletos(competencia, Ap, CONNECTIONSTRING, Venc, "", "", parametros, !Via2);
                }

                ///////////////BALANÇETE//////////////////
                //instancia balancete;
                Balancete bconn = new Balancete();
                // The resource holds {Name} placeholders and is copied into each label before
                // substitution, so every slip starts from the same template.
                string balmodelo = Resources.Balancete; 
                string receitas = string.Empty;
                string despesas = string.Empty;
                decimal vrTReceitas = 0;
                decimal vrTDespesas = 0;

                if (Balancete)
                {
                    // Fills LISTARECEITAS and LISTADESPESAS for the competencia; their rows are
                    // rendered once here and the same HTML goes into every slip's balance sheet.
                    bconn.Get_Balancete(competencia, CONNECTIONSTRING, "");

                    foreach (Receita rec in bconn.LISTARECEITAS)
                    {
                        vrTReceitas += rec.VR_RECEITA;

                        // Each revenue becomes one table row: {0} the description, {1} its
                        // competence, {2} the value with default decimal formatting under the
                        // current culture.
                        receitas += string.Format(
                            @"
                            <tr>
                                <td colspan='5' 
                                    style='border-style: none solid none solid; border-width: 1px; border-color: #000000;' 
                                    width='255' class='style12'>
                                    <span style='font-size:7.0pt;mso-ascii-font-family:Calibri;
                          mso-fareast-font-family:&quot;Times New Roman&quot;;mso-hansi-font-family:Calibri;
                          mso-bidi-font-family:&quot;Times New Roman&quot;;color:black;mso-fareast-language:PT-BR'>
                                    <o:p>{0} -</o:p>&nbsp;{1}</span></td>
                                <td colspan='2' 
                                    style='border-style: none solid none solid; border-width: 1px; border-color: #000000; padding-left: 5px; text-align: left; font-size: 7pt;' 
                                    class='style24'>
                                    {2}</td>
                                <td 
                                    style='border-left:solid windowtext 1.0pt;
                          border-right:solid windowtext 1.0pt;padding:0cm 3.5pt 0cm 3.5pt;
                          border-top-style: none; border-top-color: inherit; border-top-width: medium; border-bottom-style: none; border-bottom-color: inherit; border-bottom-width: medium;' 
                                    width='127' class='style14'>
                                </td>
                            </tr>",
                        rec.DESCRICAO_RECEITA, rec.COMP_RECEITA, rec.VR_RECEITA);

                    }

                    foreach (Despesa d in bconn.LISTADESPESAS)
                    {
                        vrTDespesas += d.VR_DESPESA;
                        // Expense rows use the same three-column layout as the revenue rows.
                        despesas += string.Format(
                        @"
                        <tr style='mso-yfti-irow:22;'>
                            <td colspan='5' 
                                style='border-style: none solid none solid; border-width: 1px; border-color: #000000;' 
                                width='255' class='style12'>
                                <span style='font-size:7.0pt;mso-ascii-font-family:Calibri;
                        mso-fareast-font-family:&quot;Times New Roman&quot;;mso-hansi-font-family:Calibri;
                        mso-bidi-font-family:&quot;Times New Roman&quot;;color:black;mso-fareast-language:PT-BR'>
                                {0}&nbsp;- {1}</span></td>
                            <td colspan='2' style='font-size: 7pt; text-align: left; padding-left: 5px;' 
                                class='style24'>
                                {2}</td>
                            <td 
                                style='border-left:solid windowtext 1.0pt;
                        border-right:solid windowtext 1.0pt;padding:0cm 3.5pt 0cm 3.5pt;
                        border-top-style: none; border-top-color: inherit; border-top-width: medium; border-bottom-style: none; border-bottom-color: inherit; border-bottom-width: medium;' 
                                width='127' class='style14'>
                            </td>
                        </tr>",
                      d.DESCRICAO_DESPESA, d.COMP_DESPESA, d.VR_DESPESA);

                    }
                }

                // Each slip is rendered on its own; an exception partway leaves the controls
                // already added for earlier slips on the panel, and the catch reports it.
                foreach (DadosBoleto bol in boletos)
                {
                    if (!string.IsNullOrEmpty(Venc))
                    {
                        DateTime dtvenc = DateTime.Parse(Venc);
                        // Dates are compared by their short date text, so only the day matters;
                        // when the stored due date differs from Venc, Get_BoletoAtiazado is called
                        // with the slip's COD and the requested date.
                        if (bol.VENCIMENTO.ToShortDateString() != dtvenc.ToShortDateString())
                        {
                            bol.Get_BoletoAtiazado(bol.COD, Venc, CONNECTIONSTRING);
                        }
                    }

                    //necessario para corrigir dep
                    if (Balancete)
                    {
                        Label ball = new Label();
                        ball.ID = string.Format("lblBalanco{0}", bol.COD);

                        ball.Text = balmodelo;

                        //ajusta o nosso numero 24+Cod Reg (uma vez: os boletos da sessão voltam já ajustados)
                        string nn = bol.NUM_TITULO;
                        // Example: NUM_TITULO "123" becomes "24" + "000000000000123", 17
                        // characters in all. When Balancete is false this step is skipped and
                        // NUM_TITULO keeps its stored form.
                        string num_titulo = nn.Length == 17 ? nn : string.Concat("24", nn.PadLeft(15, '0'));
                        bol.NUM_TITULO = num_titulo;

                        //monta balancete teste
                        foreach (PropertyInfo cp in bol.GetType().GetProperties())
                        {
                            string valo = string.Empty;
                            // The key is the property name in braces, so property VALOR fills
                            // "{VALOR}".
                            string key = string.Format("{0}", "{" + cp.Name + "}");

                            //pego o valor da properties
                            if (cp.PropertyType.Name.Contains("Date"))
                            {
                                // Only the first 10 characters of the culture-formatted text are
                                // kept, dropping the time part.
                                valo = cp.GetValue(bol, null).ToString().Substring(0, 10);
                            }
                            else
                            {
                                // A null property value throws here, which ends the whole run
                                // through the outer catch.
                                valo = cp.GetValue(bol, null).ToString();
                            }

                            while (ball.Text.Contains(key))
                            {
                                ball.Text = ball.Text.Replace(key, valo);
                            }

                        }
                        // The balance-sheet object's properties are substituted next, so a
                        // placeholder whose name matches a slip property has already been filled
                        // by the slip's value.
                        foreach (PropertyInfo cp in bconn.GetType().GetProperties())
                        {
                            string valo = string.Empty;
                            string key = string.Format("{0}", "{" + cp.Name + "}");

                            //pego o valor da properties
                            if (cp.PropertyType.Name.Contains("Date"))
                            {
                                valo = cp.GetValue(bconn, null).ToString().Substring(0, 10);
                            }
                            else
                                if (!cp.PropertyType.Name.Contains("List"))
                                {
                                    // List-typed properties keep valo empty, so any placeholder
                                    // with their name is replaced by an empty string.
                                    valo = cp.GetValue(bconn, null).ToString();
                                }

                            while (ball.Text.Contains(key))
                            {
                                ball.Text = ball.Text.Replace(key, valo);
                            }

                        }

                        //corrigir gambi sacado
                        ball.Text = ball.Text.Replace("{ENDERECO}", bol.SACADO.ENDERECO);
                        // The revenue and expense rows built before the loop are inserted into
                        // every slip's balance sheet.
                        ball.Text = ball.Text.Replace("{RECEITAS}", receitas);
                        ball.Text = ball.Text.Replace("{DESPESAS}", despesas);
                        // Added before the slip control, so each balance sheet renders just ahead
                        // of its own slip.
                        pnlBoletos.Controls.Add(ball);
                    }



                    /////////////BOLETO BANCARIO/////////////////////

                    //
                    //Informações
                    BoletoBancario boletoBancario = new BoletoBancario();
                    boletoBancario.ID = string.Format("boletoBancario{0}", bol.COD);
                    // COD_BANCO is narrowed to short to set the slip's CodigoBanco.
                    boletoBancario.CodigoBanco = (short)bol.COD_BANCO;

                    //
                    //Cedente
                    Cedente cedente = new Cedente(bol.CNPJ_CEDENTE, bol.NOME_CEDENTE, bol.AGENCIA, bol.CONTA, bol.DV);
                    // The account number is also used as the cedente code.
                    cedente.Codigo = bol.CONTA;
                    cedente.DigitoCedente = 5;

                    //
                    //
                    //Formata Boleto
                    Boleto boleto = new Boleto(bol.VENCIMENTO, bol.VALOR, bol.CARTEIRA, bol.NOSSO_NUM, cedente);
                    boleto.NossoNumero = bol.NOSSO_NUM;
                    boleto.Sacado = new Sacado(bol.SACADO.CPF, bol.SACADO.NOME);

                    // The payer's address is copied field by field from SACADO, because the Sacado
                    // constructor receives only the CPF and the name.
                    boleto.Sacado.Endereco.End = bol.SACADO.ENDERECO;
                    boleto.Sacado.Endereco.Bairro = bol.SACADO.BAIRRO;
                    boleto.Sacado.Endereco.Cidade = bol.SACADO.CIDADE;
                    boleto.Sacado.Endereco.CEP = bol.SACADO.CEP;
                    boleto.Sacado.Endereco.UF = bol.SACADO.UF;
                    boleto.Sacado.Endereco.Complemento = bol.SACADO.COMPLEMENTO;



                    //
                    //Formata intruçoes
                    foreach (InstrucaoBoleto inst in bol.INSTRUCOES)
                    {
                        //convertendo o codigo da instrucao
                        int instcod;
                        // The code is the text before the first hyphen, so "12-texto" gives 12;
                        // text without a leading number leaves instcod at 0.
                        int.TryParse(inst.INSTRUCAO.Split('-')[0], out instcod);


                        //nova instrução
                        Instrucao_Caixa instrucao;

                        // With VALOR_DIA set, the value is truncated toward zero for the int
                        // overload, so 2.75 becomes 2; otherwise the other overload receives it
                        // unchanged.
                        if (inst.VALOR_DIA)
                        {
                            instrucao = new Instrucao_Caixa(instcod, (int)inst.VALOR);
                        }
                        else
                        {
                            instrucao = new Instrucao_Caixa(instcod, inst.VALOR);
                        }

                        boleto.Instrucoes.Add(instrucao);
                    }
                    //
                    //Mensangens personalizadas
                    Instrucao_Caixa instrucao_observa = new Instrucao_Caixa();
                    instrucao_observa.Descricao = bol.OBSERVACAO;
                    boleto.Instrucoes.Add(instrucao_observa);


                    //
                    //Outras informações do boleto, como você tratar isso depende de você =]
                    boleto.EspecieDocumento = new EspecieDocumento_Caixa(bol.ESPECIE.Substring(0, 1));
                    // With the balance sheet on, NUM_TITULO is already 17 characters and stays as
                    // it is; otherwise it is left-padded, so "123" becomes "00000000123".
                    boleto.NumeroDocumento = bol.NUM_TITULO.PadLeft(11, '0');
                    // The processing and document dates are the moment of generation, not stored
                    // values.
                    boleto.DataProcessamento = DateTime.Now;
                    boleto.DataDocumento = DateTime.Now;


                    //
                    //Atribuindo as entidades
                    boletoBancario.Boleto = boleto;

                    //
                    //Validações
                    boletoBancario.Boleto.Valida();




                    ///////////////////////////////////////////////

                    //para comprovante de enterga e recibo
                    boletoBancario.MostrarComprovanteEntrega = false;



                    //para retirar aquelas intruçoes dizendo que não pode pagar apos o vencimento
                    boletoBancario.MostrarContraApresentacaoNaDataVencimento = false;

                    //ocultar recibo
                    boletoBancario.OcultarReciboSacado = true;


                    //ocultar instruçoes
                    boletoBancario.OcultarInstrucoes = true;




                    //aqui exibe as informaçoes
                    Panel div = new Panel();
                    // Added after each slip so that every printed slip starts on a new page.
                    div.Style.Add("page-break-after", "always");
                    pnlBoletos.Controls.Add(boletoBancario);
                    pnlBoletos.Controls.Add(div);

                    //gerar a remessa aqui

                    boletoBancario.GerarArquivoRemessa = true;

                    boletoBancario.FormatoCarne = false;

                }//fecha foreach
            }
            catch (Exception ex)
            {
                BaseMaster bm = new BaseMaster();
                bm.Page = this.Page;
                bm.HandlerMessage(ex.Message);
            }
        }//fim function Gerar boleto
        protected void btnRel_click(object sernder, EventArgs e)
        {
        }
        protected void btnConfirmar_Click(object sernder, EventArgs e)
        {
        }
    }
}
