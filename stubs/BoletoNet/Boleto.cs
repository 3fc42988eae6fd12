// Stands in for the BoletoNet library (not its source): the slip's data (Boleto, Cedente, Sacado,
// Endereco, instructions, document species, Banco) and the Caixa (104) SIGCB barcode arithmetic,
// written from Gestor's callers (Base.Registro.cs GeraBoleto, BolCaixa.aspx.cs) and the Febraban rules.
//
// Barcode (44 digits, Febraban): 1-3 bank, 4 currency (9 = real), 5 general DV (modulo 11, weights
// 2..9 from the right over the other 43 digits; a result of 0, 10 or 11 becomes 1), 6-9 due-date
// factor (days since 07/10/1997; from 22/02/2025 it restarts at 1000, i.e. 1000 + (days-1000) mod 9000),
// 10-19 value in cents, 20-44 the free field.
// Free field, Caixa SIGCB (25): 1-6 cedente code (Cedente.Codigo, else the account, left-padded),
// 7 its DV (Cedente.DigitoCedente when set, else modulo 11), 8-10 nosso número digits 3-5,
// 11 constant 1 = modality (nosso número digit 1: 1 registered, 2 unregistered), 12-14 nosso número
// digits 6-8, 15 constant 2 = issuer (nosso número digit 2: 4 = cedente), 16-24 nosso número
// digits 9-17, 25 DV of the field (modulo 11, weights 2..9, 11 - remainder, above 9 gives 0).
// Nosso número: 17 digits; a number of up to 15 digits gets the modality (1 when the carteira starts
// with 1, "RG" or "CR", else 2) and the issuer 4 in front; 17 digits are taken as they are.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BoletoNet
{
    public interface IInstrucao { string Descricao { get; set; } }
    public interface IEspecieDocumento { }
    public interface IBanco { }

    /// <summary>A bank by its Febraban code; slips are issued for Caixa (104) only.</summary>
    public class Banco : IBanco
    {
        public Banco(int codigo) { Codigo = codigo; }

        internal int Codigo { get; }
        internal string CodigoComDigito => Codigo.ToString("000") + "-" + DV11(Codigo.ToString("000"));
        internal string Nome => Codigo == 104 ? "CAIXA ECONÔMICA FEDERAL" : "BANCO " + Codigo.ToString("000");

        internal static int Modulo10(string s)
        {
            int soma = 0, peso = 2;
            for (int i = s.Length - 1; i >= 0; i--, peso = 3 - peso)
            {
                int p = (s[i] - '0') * peso;
                soma += p > 9 ? p - 9 : p;
            }
            return (10 - soma % 10) % 10;
        }

        internal static int Resto11(string s)
        {
            int soma = 0, peso = 2;
            for (int i = s.Length - 1; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1) soma += (s[i] - '0') * peso;
            return soma % 11;
        }

        /// <summary>Modulo 11 check digit where 10 and 11 become 0 (bank code, Caixa fields).</summary>
        internal static int DV11(string s) { int r = 11 - Resto11(s); return r > 9 ? 0 : r; }
    }

    public class Endereco
    {
        public string End { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
        public string Complemento { get; set; }
    }

    public class Sacado
    {
        public Sacado(string cpfcnpj, string nome) { CPFCNPJ = cpfcnpj; Nome = nome; }
        public Endereco Endereco { get; set; } = new Endereco();
        internal string CPFCNPJ { get; }
        internal string Nome { get; }
    }

    public class Cedente
    {
        public Cedente(string cpfcnpj, string nome, string agencia, string conta, string digitoConta)
        {
            CPFCNPJ = cpfcnpj; Nome = nome; Agencia = agencia; Conta = conta; DigitoConta = digitoConta;
        }
        /// <summary>Cedente (beneficiary) code at the bank; Caixa SIGCB: up to 6 digits.</summary>
        public string Codigo { get; set; }
        /// <summary>DV of the cedente code; -1 (unset) means computed by modulo 11.</summary>
        public int DigitoCedente { get; set; } = -1;
        internal string CPFCNPJ { get; }
        internal string Nome { get; }
        internal string Agencia { get; }
        internal string Conta { get; }
        internal string DigitoConta { get; }
    }

    /// <summary>A slip instruction. Codes (from "code-description" rows): 1 protest after N days,
    /// 2 do not protest, 3 return after N days, 4 do not receive after N days, 5 interest of R$ x per
    /// day late, 6 fine of R$ x, 7 fine of x%, 8 interest of x% a month, 9 discount of R$ x until the due
    /// date; other codes print as "Instrução n". A free text set in Descricao replaces the text.</summary>
    public class Instrucao_Caixa : IInstrucao
    {
        static readonly CultureInfo Br = new CultureInfo("pt-BR");
        string descricao;

        public Instrucao_Caixa() { }
        public Instrucao_Caixa(int codigo, int nrDias) { Codigo = codigo; Valor = nrDias; }
        public Instrucao_Caixa(int codigo, decimal valor) { Codigo = codigo; Valor = valor; }

        internal int Codigo { get; }
        internal decimal Valor { get; }

        public string Descricao
        {
            get { return descricao ?? Texto(); }
            set { descricao = value; }
        }

        string Texto()
        {
            string n = Valor.ToString("0.##", Br), m = Valor.ToString("N2", Br);
            switch (Codigo)
            {
                case 0: return null;
                case 1: return "Protestar após " + n + " dias corridos do vencimento.";
                case 2: return "Não protestar.";
                case 3: return "Devolver após " + n + " dias do vencimento.";
                case 4: return "Não receber após " + n + " dias do vencimento.";
                case 5: return "Após o vencimento, cobrar juros de mora de R$ " + m + " por dia de atraso.";
                case 6: return "Após o vencimento, cobrar multa de R$ " + m + ".";
                case 7: return "Após o vencimento, cobrar multa de " + m + "%.";
                case 8: return "Após o vencimento, cobrar juros de " + m + "% ao mês.";
                case 9: return "Conceder desconto de R$ " + m + " até o vencimento.";
                default: return "Instrução " + Codigo + (Valor != 0 ? ": " + n : "") + ".";
            }
        }
    }

    /// <summary>Document species of the Caixa CNAB240 table, by number ("2", "02") or acronym
    /// ("DM", or its first letter "D"); the empty constructor is DM.</summary>
    public class EspecieDocumento_Caixa : IEspecieDocumento
    {
        static readonly string[][] Tabela =
        {
            new[] { "01", "CH", "Cheque" }, new[] { "02", "DM", "Duplicata Mercantil" },
            new[] { "04", "DS", "Duplicata de Serviço" }, new[] { "07", "LC", "Letra de Câmbio" },
            new[] { "12", "NP", "Nota Promissória" }, new[] { "17", "RC", "Recibo" },
            new[] { "18", "FAT", "Fatura" }, new[] { "19", "ND", "Nota de Débito" },
            new[] { "23", "NF", "Nota Fiscal" }, new[] { "99", "OU", "Outros" },
        };

        public EspecieDocumento_Caixa() : this("02") { }

        public EspecieDocumento_Caixa(string codigo)
        {
            string c = (codigo ?? "").Trim().ToUpperInvariant();
            int num;
            string[] e = int.TryParse(c, out num)
                ? Tabela.FirstOrDefault(t => int.Parse(t[0]) == num)
                : Tabela.FirstOrDefault(t => t[1] == c) ?? (c.Length > 0 ? Tabela.FirstOrDefault(t => t[1].StartsWith(c)) : null);
            Codigo = e?[0] ?? c;
            Sigla = e?[1] ?? c;
            Descricao = e?[2] ?? c;
        }

        internal string Codigo { get; }
        internal string Sigla { get; }
        internal string Descricao { get; }
    }

    public class Boleto
    {
        internal static readonly DateTime DataBase = new DateTime(1997, 10, 7);

        public Boleto(DateTime dataVencimento, decimal valorBoleto, string carteira, string nossoNumero, Cedente cedente)
        {
            DataVencimento = dataVencimento; ValorBoleto = valorBoleto; Carteira = carteira;
            NossoNumero = nossoNumero; Cedente = cedente;
        }

        public string NossoNumero { get; set; }
        public Sacado Sacado { get; set; }
        public IList<IInstrucao> Instrucoes { get; set; } = new List<IInstrucao>();
        public IEspecieDocumento EspecieDocumento { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime DataProcessamento { get; set; }
        public DateTime DataDocumento { get; set; }

        internal DateTime DataVencimento { get; }
        internal decimal ValorBoleto { get; }
        internal string Carteira { get; }
        internal Cedente Cedente { get; }
        /// <summary>Set by BoletoBancario from its CodigoBanco.</summary>
        internal Banco Banco { get; set; }

        /// <summary>Throws with every reason the slip cannot be issued, joined by "; ".</summary>
        public void Valida()
        {
            var erros = new List<string>();
            if (Banco == null) erros.Add("Banco do boleto não informado (BoletoBancario.CodigoBanco)");
            else if (Banco.Codigo != 104) erros.Add("Banco " + Banco.Codigo.ToString("000") + " não suportado: só há boletos da Caixa (104)");
            if (DataVencimento == default(DateTime)) erros.Add("Data de vencimento não informada");
            else if (DataVencimento < DataBase.AddDays(1000)) erros.Add("Data de vencimento " + DataVencimento.ToString("dd/MM/yyyy") + " fora da faixa do fator de vencimento");
            if (ValorBoleto <= 0) erros.Add("Valor do boleto deve ser maior que zero");
            else if (ValorBoleto > 99999999.99m) erros.Add("Valor do boleto acima do máximo de 99.999.999,99");
            if (Cedente == null) erros.Add("Cedente não informado");
            else
            {
                string cod = CodigoInformado;
                if (cod.Length == 0) erros.Add("Cedente sem conta/código do beneficiário");
                else if (!cod.All(char.IsDigit)) erros.Add("Código do cedente '" + cod + "' deve ter só dígitos");
                else if (cod.TrimStart('0').Length > 6) erros.Add("Código do cedente '" + cod + "' tem mais de 6 dígitos (Caixa SIGCB)");
                if (string.IsNullOrWhiteSpace(Cedente.Agencia)) erros.Add("Cedente sem agência");
                if (Cedente.DigitoCedente > 9) erros.Add("Dígito do cedente deve ser de 0 a 9");
            }
            string nn = (NossoNumero ?? "").Trim();
            if (nn.Length == 0) erros.Add("Nosso número não informado");
            else if (!nn.All(char.IsDigit)) erros.Add("Nosso número '" + nn + "' deve ter só dígitos");
            else if (nn.Length > 17 || nn.Length == 16) erros.Add("Nosso número '" + nn + "' longo demais para a Caixa (até 15 dígitos, ou 17 com modalidade e emissão)");
            if (Sacado == null) erros.Add("Sacado não informado");
            if (erros.Count > 0) throw new InvalidOperationException("Boleto inválido: " + string.Join("; ", erros) + ".");
        }

        string CodigoInformado => ((string.IsNullOrWhiteSpace(Cedente.Codigo) ? Cedente.Conta : Cedente.Codigo) ?? "").Trim();

        internal string CodigoCedente => CodigoInformado.TrimStart('0').PadLeft(6, '0');
        internal int DVCedente => Cedente.DigitoCedente >= 0 ? Cedente.DigitoCedente : Banco.DV11(CodigoCedente);

        internal string NossoNumero17
        {
            get
            {
                string nn = NossoNumero.Trim();
                if (nn.Length == 17) return nn;
                string c = (Carteira ?? "").Trim().ToUpperInvariant();
                string modalidade = c.StartsWith("1") || c.StartsWith("RG") || c.StartsWith("CR") ? "1" : "2";
                return modalidade + "4" + nn.PadLeft(15, '0');
            }
        }

        internal string NossoNumeroFormatado => NossoNumero17 + "-" + Banco.DV11(NossoNumero17);

        internal string CampoLivre
        {
            get
            {
                string n = NossoNumero17;
                string c = CodigoCedente + DVCedente + n.Substring(2, 3) + n[0] + n.Substring(5, 3) + n[1] + n.Substring(8, 9);
                return c + Banco.DV11(c);
            }
        }

        internal int FatorVencimento
        {
            get
            {
                int dias = (int)(DataVencimento.Date - DataBase).TotalDays;
                return dias < 10000 ? dias : 1000 + (dias - 1000) % 9000;
            }
        }

        internal string CodigoBarras
        {
            get
            {
                string semDV = Banco.Codigo.ToString("000") + "9" + FatorVencimento.ToString("0000")
                    + ((long)decimal.Round(ValorBoleto * 100)).ToString("0000000000") + CampoLivre;
                int r = 11 - Banco.Resto11(semDV);
                return semDV.Substring(0, 4) + (r > 9 ? 1 : r) + semDV.Substring(4);
            }
        }

        /// <summary>"AAAAA.AAAAA BBBBB.BBBBBB CCCCC.CCCCCC D FFFFVVVVVVVVVV", modulo 10 DV per field.</summary>
        internal string LinhaDigitavel
        {
            get
            {
                string cb = CodigoBarras, livre = cb.Substring(19);
                string c1 = cb.Substring(0, 4) + livre.Substring(0, 5), c2 = livre.Substring(5, 10), c3 = livre.Substring(15, 10);
                c1 += Banco.Modulo10(c1); c2 += Banco.Modulo10(c2); c3 += Banco.Modulo10(c3);
                return c1.Substring(0, 5) + "." + c1.Substring(5) + " " + c2.Substring(0, 5) + "." + c2.Substring(5) + " "
                    + c3.Substring(0, 5) + "." + c3.Substring(5) + " " + cb[4] + " " + cb.Substring(5, 14);
            }
        }
    }
}
