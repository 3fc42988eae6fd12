// Stands in for the BoletoNet library (not its source): reading a CNAB240 collection return file,
// written from Gestor's caller (Trans_Bancaria/RetornoRemessa.aspx.cs) and the Febraban CNAB240 layout.
//
// Every line is 240 characters (CR LF, LF or CR between lines; empty lines at the end are ignored).
// Positions below are 1-based and inclusive, as in the Febraban manual:
//   all records: 1-3 bank code, 4-7 lot, 8 record type (0 file header, 1 lot header, 3 detail,
//                5 lot trailer, 9 file trailer), 14 detail segment code (T, U; others are skipped).
//   file header (0): must be the first line, with the bank's code; 143 = '1' (remessa) is refused,
//                    anything else (Febraban: '2' = retorno) is read. The last record must be a 9.
//   segment T:  40-56 nosso número (Caixa 104, 17 digits); 74-81 due date DDMMAAAA.
//   segment U:  78-92 value paid by the payer (13 integers + 2 decimals); 146-153 credit date (DDMMAAAA).
// Each T must be followed by its U (other segments may stand between them); the pair becomes one
// DetalheRetornoCNAB240. Dates of all zeros or blanks read as DateTime.MinValue, blank values as 0.
// Text fields are trimmed. Anything else wrong throws InvalidDataException naming the line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BoletoNet
{
    public class LinhaDeArquivoLidaArgs : EventArgs
    {
        public LinhaDeArquivoLidaArgs(string linha, int numeroLinha) { Linha = linha; NumeroLinha = numeroLinha; }
        public string Linha { get; }
        public int NumeroLinha { get; }
    }

    public class DetalheSegmentoTRetornoCNAB240
    {
        public string NossoNumero { get; set; }
        public DateTime DataVencimento { get; set; }
    }

    public class DetalheSegmentoURetornoCNAB240
    {
        public decimal ValorPagoPeloSacado { get; set; }
        public DateTime DataCredito { get; set; }
    }

    public class DetalheRetornoCNAB240
    {
        public DetalheSegmentoTRetornoCNAB240 SegmentoT { get; set; }
        public DetalheSegmentoURetornoCNAB240 SegmentoU { get; set; }
    }

    public class ArquivoRetornoCNAB240
    {
        public event EventHandler<LinhaDeArquivoLidaArgs> LinhaDeArquivoLida;
        public List<DetalheRetornoCNAB240> ListaDetalhes { get; set; } = new List<DetalheRetornoCNAB240>();

        public void LerArquivoRetorno(IBanco banco, Stream arquivo)
        {
            var b = banco as Banco ?? throw new ArgumentException("Banco do arquivo de retorno não informado.");
            if (arquivo == null) throw new ArgumentException("Arquivo de retorno não informado.");
            var linhas = new List<string>();
            using (var leitor = new StreamReader(arquivo, Encoding.GetEncoding("ISO-8859-1"), true))
                for (string l; (l = leitor.ReadLine()) != null;) linhas.Add(l);
            while (linhas.Count > 0 && linhas[linhas.Count - 1].Trim('\x1a', ' ').Length == 0) linhas.RemoveAt(linhas.Count - 1);
            if (linhas.Count == 0) throw new InvalidDataException("Arquivo de retorno vazio: não é um arquivo CNAB240.");
            for (int i = 0; i < linhas.Count; i++)
                if (linhas[i].Length != 240)
                    throw new InvalidDataException("Arquivo não é CNAB240: a linha " + (i + 1) + " tem " + linhas[i].Length + " caracteres (esperados 240).");
            string banco3 = b.Codigo.ToString("000");
            if (linhas[0][7] != '0' || linhas[0].Substring(0, 3) != banco3)
                throw new InvalidDataException("Arquivo não é um retorno CNAB240 do banco " + banco3 + ": a primeira linha não é o header de arquivo (registro 0) desse banco.");
            if (linhas[0][142] == '1')
                throw new InvalidDataException("O arquivo é de remessa (header, posição 143 = 1), não de retorno.");
            if (linhas[linhas.Count - 1][7] != '9')
                throw new InvalidDataException("Arquivo CNAB240 incompleto: falta o trailer de arquivo (registro 9) na última linha.");

            var detalhes = new List<DetalheRetornoCNAB240>();
            DetalheSegmentoTRetornoCNAB240 pendente = null;
            int linhaT = 0;
            for (int i = 0; i < linhas.Count; i++)
            {
                string l = linhas[i];
                int n = i + 1;
                char tipo = l[7];
                if (tipo == '0' && i > 0) throw new InvalidDataException("Header de arquivo (registro 0) fora da primeira linha, na linha " + n + ".");
                if ("01359".IndexOf(tipo) < 0) throw new InvalidDataException("Tipo de registro '" + tipo + "' desconhecido na linha " + n + ".");
                if (tipo == '3' && l[13] == 'T')
                {
                    if (pendente != null) throw new InvalidDataException("Segmento T da linha " + linhaT + " sem o segmento U correspondente.");
                    pendente = new DetalheSegmentoTRetornoCNAB240
                    {
                        NossoNumero = Campo(l, 40, 56),
                        DataVencimento = DataCampo(l, 74, 81, n),
                    };
                    linhaT = n;
                }
                else if (tipo == '3' && l[13] == 'U')
                {
                    if (pendente == null) throw new InvalidDataException("Segmento U da linha " + n + " sem o segmento T que o precede.");
                    detalhes.Add(new DetalheRetornoCNAB240
                    {
                        SegmentoT = pendente,
                        SegmentoU = new DetalheSegmentoURetornoCNAB240
                        {
                            ValorPagoPeloSacado = ValorCampo(l, 78, 92, n),
                            DataCredito = DataCampo(l, 146, 153, n),
                        }
                    });
                    pendente = null;
                }
                else if ((tipo == '5' || tipo == '9') && pendente != null)
                    throw new InvalidDataException("Segmento T da linha " + linhaT + " sem o segmento U correspondente.");
                LinhaDeArquivoLida?.Invoke(this, new LinhaDeArquivoLidaArgs(l, n));
            }
            ListaDetalhes = detalhes;
        }

        static string Campo(string l, int ini, int fim) => l.Substring(ini - 1, fim - ini + 1).Trim();

        static DateTime DataCampo(string l, int ini, int fim, int n)
        {
            string s = Campo(l, ini, fim);
            if (s.Length == 0 || s.All(c => c == '0')) return DateTime.MinValue;
            DateTime d;
            if (!DateTime.TryParseExact(s, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                throw new InvalidDataException("Data inválida '" + s + "' na linha " + n + ", posições " + ini + "-" + fim + " (DDMMAAAA).");
            return d;
        }

        static decimal ValorCampo(string l, int ini, int fim, int n)
        {
            string s = Campo(l, ini, fim);
            if (s.Length == 0) return 0m;
            if (!s.All(char.IsDigit)) throw new InvalidDataException("Valor inválido '" + s + "' na linha " + n + ", posições " + ini + "-" + fim + ".");
            return decimal.Parse(s, CultureInfo.InvariantCulture) / 100m;
        }
    }
}
