// Stands in for the BoletoNet library (not its source): the control that renders one printable
// Caixa (104) bank slip as HTML, written from Gestor's callers and the Febraban slip layout.
//
// What the HTML carries for readers and tests (inside <div class="boletoBancario" id="...">):
// - <span class="linhaDigitavel">: the linha digitável; <span class="codigoBanco">: "104-0";
// - <div class="codigoBarras" data-codigo="44 digits" title="44 digits">: the barcode as interleaved
//   2 of 5, a run of <i> elements with no whitespace between them: class p1/p3 = black bar 1/3 px,
//   b1/b3 = white space 1/3 px; start p1 b1 p1 b1, then per digit pair five bars (first digit)
//   interleaved with five spaces (second digit), stop p3 b1 p1;
// - spans with classes vencimento, cedente, agenciaCodigoCedente, nossoNumero, numeroDocumento,
//   especie, dataDocumento, dataProcessamento, valorDocumento, sacado, enderecoSacado, instrucoes.
// The layout flags are kept only: the callers set them to the plain ficha de compensação.
// Invalid data renders <div class="bol-erro"> with the message of Boleto.Valida().
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BoletoNet
{
    public class BoletoBancario : WebControl
    {
        static readonly CultureInfo Br = new CultureInfo("pt-BR");
        static readonly string[] Padrao = { "nnwwn", "wnnnw", "nwnnw", "wwnnn", "nnwnw", "wnwnn", "nwwnn", "nnnww", "wnnwn", "nwnwn" };

        short codigoBanco;
        Boleto boleto;

        public BoletoBancario() { CssClass = "boletoBancario"; }

        public short CodigoBanco
        {
            get { return codigoBanco; }
            set { codigoBanco = value; if (boleto != null) boleto.Banco = new Banco(value); }
        }

        public Boleto Boleto
        {
            get { return boleto; }
            set { boleto = value; if (value != null) value.Banco = new Banco(codigoBanco); }
        }

        public bool MostrarComprovanteEntrega { get; set; }
        public bool MostrarContraApresentacaoNaDataVencimento { get; set; }
        public bool OcultarReciboSacado { get; set; }
        public bool OcultarInstrucoes { get; set; }
        public bool GerarArquivoRemessa { get; set; }
        public bool FormatoCarne { get; set; }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Div;

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string html;
            try
            {
                if (boleto == null) throw new InvalidOperationException("Boleto não informado.");
                boleto.Valida();
                html = MontaHtml();
            }
            catch (Exception ex)
            {
                html = "<div class=\"bol-erro\">" + H(ex.Message) + "</div>";
            }
            writer.Write(html);
        }

        /// <summary>Escapes only the markup characters, so accented text stays readable.</summary>
        static string H(string s) => (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        static string Data(DateTime d) => d == default(DateTime) ? "" : d.ToString("dd/MM/yyyy");

        static string Documento(string s)
        {
            string d = new string((s ?? "").Where(char.IsDigit).ToArray());
            if (d.Length == 11) return d.Substring(0, 3) + "." + d.Substring(3, 3) + "." + d.Substring(6, 3) + "-" + d.Substring(9);
            if (d.Length == 14) return d.Substring(0, 2) + "." + d.Substring(2, 3) + "." + d.Substring(5, 3) + "/" + d.Substring(8, 4) + "-" + d.Substring(12);
            return s ?? "";
        }

        /// <summary>One labelled box: label on top, value (in a span of class cls) below.</summary>
        static string C(string rotulo, string valor, string cls = null, string attrs = null)
        {
            return "<td" + (attrs == null ? "" : " " + attrs) + "><div class=\"bol-r\">" + H(rotulo) + "</div><div class=\"bol-v\">"
                + (cls == null ? H(valor) : "<span class=\"" + cls + "\">" + H(valor) + "</span>") + "</div></td>";
        }

        static string Linha(params string[] celulas) => "<table><tr>" + string.Concat(celulas) + "</tr></table>";

        string Vencimento => Data(boleto.DataVencimento);
        string Valor => boleto.ValorBoleto.ToString("N2", Br);
        string CedenteNome => (boleto.Cedente.Nome ?? "") + (string.IsNullOrWhiteSpace(boleto.Cedente.CPFCNPJ) ? "" : " - CPF/CNPJ: " + Documento(boleto.Cedente.CPFCNPJ));
        string AgenciaCodigo => (boleto.Cedente.Agencia ?? "").Trim().PadLeft(4, '0') + "/" + boleto.CodigoCedente + "-" + boleto.DVCedente;
        string SacadoNome => (boleto.Sacado.Nome ?? "") + (string.IsNullOrWhiteSpace(boleto.Sacado.CPFCNPJ) ? "" : " - CPF/CNPJ: " + Documento(boleto.Sacado.CPFCNPJ));

        string Cabecalho(string direita, string clsDireita)
        {
            var banco = boleto.Banco;
            // Only bank 104 gets a logo here, and it is drawn as bold text; BoletoNet shows each
            // bank's logo as an image.
            return "<table class=\"bol-cab\"><tr><td class=\"bol-logo\">" + (banco.Codigo == 104 ? "CAIXA" : H(banco.Nome))
                + "</td><td class=\"bol-banco\"><span class=\"codigoBanco\">" + banco.CodigoComDigito + "</span></td><td class=\"bol-d\">"
                + "<span class=\"" + clsDireita + "\">" + H(direita) + "</span></td></tr></table>";
        }

        string MontaHtml()
        {
            var sb = new StringBuilder();
            sb.Append("<style>.boletoBancario{font-family:Arial,Helvetica,sans-serif;font-size:11px;color:#000;width:666px;margin:0 auto 12px auto}")
              .Append(".boletoBancario table{border-collapse:collapse;width:100%}")
              .Append(".boletoBancario td{border:1px solid #000;padding:1px 4px;vertical-align:top;font-size:11px}.boletoBancario .bol-r{font-size:9px}")
              .Append(".boletoBancario .bol-v{font-weight:bold;min-height:13px}.boletoBancario .bol-dir{width:170px}.boletoBancario .bol-d{text-align:right}")
              .Append(".boletoBancario .bol-cab td{border:none;border-bottom:2px solid #000;vertical-align:bottom;padding:2px 6px}")
              .Append(".boletoBancario .bol-logo{font-size:20px;font-weight:bold;font-style:italic;color:#005ca9;width:120px}")
              .Append(".boletoBancario td.bol-banco{font-size:18px;font-weight:bold;border-left:2px solid #000;border-right:2px solid #000;width:60px;text-align:center;white-space:nowrap}")
              .Append(".boletoBancario .linhaDigitavel{font-size:14px;font-weight:bold}.boletoBancario .bol-texto{font-size:10px;padding:2px 4px}")
              .Append(".codigoBarras{font-size:0;line-height:0;white-space:nowrap;height:50px;margin:8px 0 4px 6px}")
              .Append(".codigoBarras i{display:inline-block;height:50px;vertical-align:top}.codigoBarras .p1{border-left:1px solid #000}")
              .Append(".codigoBarras .p3{border-left:3px solid #000}.codigoBarras .b1{width:1px}.codigoBarras .b3{width:3px}</style>");
            sb.Append(Ficha());
            return sb.ToString();
        }

        string Ficha()
        {
            var end = boleto.Sacado.Endereco ?? new Endereco();
            string linha1 = string.Join(", ", new[] { end.End, end.Complemento, end.Bairro }.Where(s => !string.IsNullOrWhiteSpace(s)));
            string cep = new string((end.CEP ?? "").Where(char.IsDigit).ToArray());
            if (cep.Length == 8) cep = cep.Substring(0, 5) + "-" + cep.Substring(5);
            string linha2 = (cep + " " + (end.Cidade ?? "") + (string.IsNullOrWhiteSpace(end.UF) ? "" : " - " + end.UF)).Trim();
            var esp = boleto.EspecieDocumento as EspecieDocumento_Caixa ?? new EspecieDocumento_Caixa();
            var instrucoes = boleto.Instrucoes.Where(i => i != null && !string.IsNullOrWhiteSpace(i.Descricao))
                .Select(i => "<div>" + H(i.Descricao) + "</div>");
            string carteira = string.IsNullOrWhiteSpace(boleto.Carteira) ? (boleto.NossoNumero17[0] == '1' ? "RG" : "SR") : boleto.Carteira;

            var sb = new StringBuilder("<div class=\"bol-ficha\">");
            sb.Append(Cabecalho(boleto.LinhaDigitavel, "linhaDigitavel"))
              .Append(Linha(C("Local de Pagamento", "PREFERENCIALMENTE NAS CASAS LOTÉRICAS ATÉ O VALOR LIMITE"),
                            C("Vencimento", Vencimento, "vencimento", "class=\"bol-dir bol-d\"")))
              .Append(Linha(C("Beneficiário", CedenteNome, "cedente"),
                            C("Agência/Código do Beneficiário", AgenciaCodigo, "agenciaCodigoCedente", "class=\"bol-dir bol-d\"")))
              .Append(Linha(C("Data do Documento", Data(boleto.DataDocumento), "dataDocumento"), C("Nº do Documento", boleto.NumeroDocumento, "numeroDocumento"),
                            C("Espécie Doc.", esp.Sigla, "especie"), C("Aceite", "N"),
                            C("Data do Processamento", Data(boleto.DataProcessamento), "dataProcessamento"),
                            C("Nosso Número", boleto.NossoNumeroFormatado, "nossoNumero", "class=\"bol-dir bol-d\"")))
              .Append(Linha(C("Uso do Banco", ""), C("Carteira", carteira), C("Espécie", "R$"), C("Quantidade", ""), C("(x) Valor", ""),
                            C("(=) Valor do Documento", Valor, "valorDocumento", "class=\"bol-dir bol-d\"")))
              .Append("<table><tr><td rowspan=\"5\"><div class=\"bol-r\">Instruções (texto de responsabilidade do beneficiário)</div>")
              .Append("<div class=\"instrucoes bol-texto\">").Append(string.Concat(instrucoes)).Append("</div></td>")
              .Append(C("(-) Desconto/Abatimento", "", null, "class=\"bol-dir\"")).Append("</tr><tr>").Append(C("(-) Outras Deduções", ""))
              .Append("</tr><tr>").Append(C("(+) Mora/Multa", "")).Append("</tr><tr>").Append(C("(+) Outros Acréscimos", ""))
              .Append("</tr><tr>").Append(C("(=) Valor Cobrado", "")).Append("</tr></table>")
              .Append("<table><tr><td><div class=\"bol-r\">Pagador</div><div class=\"bol-v\"><span class=\"sacado\">").Append(H(SacadoNome))
              .Append("</span></div><div class=\"enderecoSacado\">").Append(H(linha1)).Append("<br/>").Append(H(linha2)).Append("</div></td>")
              .Append(C("Código de Baixa", "", null, "class=\"bol-dir\"")).Append("</tr></table>")
              .Append(Linha(C("Sacador/Avalista", ""), C("Autenticação mecânica - Ficha de Compensação", "", null, "class=\"bol-dir\"")))
              .Append(Barras(boleto.CodigoBarras)).Append("</div>");
            return sb.ToString();
        }

        /// <summary>Interleaved 2 of 5 (narrow 1 px, wide 3 px) of an even number of digits.</summary>
        static string Barras(string codigo)
        {
            // The bars are built from inline elements sized by the CSS in MontaHtml, whereas
            // BoletoNet draws the barcode as an image; readers and tests take the digits from
            // data-codigo instead.
            var sb = new StringBuilder("<div class=\"codigoBarras\" data-codigo=\"" + codigo + "\" title=\"" + codigo + "\">");
            sb.Append("<i class=\"p1\"></i><i class=\"b1\"></i><i class=\"p1\"></i><i class=\"b1\"></i>");
            for (int i = 0; i < codigo.Length; i += 2)
            {
                string barras = Padrao[codigo[i] - '0'], espacos = Padrao[codigo[i + 1] - '0'];
                for (int k = 0; k < 5; k++)
                    sb.Append(barras[k] == 'w' ? "<i class=\"p3\"></i>" : "<i class=\"p1\"></i>")
                      .Append(espacos[k] == 'w' ? "<i class=\"b3\"></i>" : "<i class=\"b1\"></i>");
            }
            return sb.Append("<i class=\"p3\"></i><i class=\"b1\"></i><i class=\"p1\"></i></div>").ToString();
        }
    }
}
