using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// An option of a screen's menu (ZOPCOES_TELA): runs NOME_FUNCAO + PARAM_FUN_BD (@controls
    /// replaced by their values), copies the result into CAMPOS_ATU_RETORNO ("control=COLUMN,..."),
    /// then shows MSG_SUCESSO and opens URL_REDIRECT (PARAM_URL "key=@control,...").
    /// </summary>
    public class OpcoesTela
    {
        public int COD { get; set; }
        public string NOME { get; set; }
        public bool SALVAR_ANTES { get; set; }
        public bool SALVAR_DEPOIS { get; set; }
        public string NOME_FUNCAO { get; set; }
        public string PARAM_FUN_BD { get; set; }
        public string CAMPOS_ATU_RETORNO { get; set; }
        public List<campos_dados> DADOSRETORNO { get; set; } = new List<campos_dados>();
        public string MSG_SUCESSO { get; set; }
        public string URL_REDIRECT { get; set; }
        public string PARAM_URL { get; set; }

        /// <summary>The options of the screen codTela (ZTELA.COD as text).</summary>
        public List<OpcoesTela> Get_allOpcoesTela(string connectionString, string codTela)
        {
            var lista = new List<OpcoesTela>();
            int tela;
            if (!int.TryParse(codTela, out tela)) return lista;
            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT * FROM ZOPCOES_TELA WHERE COD_TELA = @TELA ORDER BY COD", "@TELA", tela).Rows)
                lista.Add(Carrega(r));
            return lista;
        }

        /// <summary>The option cod; an empty option (it does nothing) when there is none.</summary>
        public OpcoesTela Get_OpcaoTela(string cod, string connectionString)
        {
            int c;
            if (!int.TryParse(cod, out c)) return new OpcoesTela();
            DataTable dt = SqlMeta.Tabela(connectionString, "SELECT * FROM ZOPCOES_TELA WHERE COD = @COD", "@COD", c);
            return dt.Rows.Count > 0 ? Carrega(dt.Rows[0]) : new OpcoesTela();
        }

        /// <summary>Runs the option's SQL; DADOSRETORNO gets the columns of its first row.</summary>
        public void ExecutaEvento(string sql, string connectionString)
        {
            DADOSRETORNO = SqlMeta.PrimeiraLinha(connectionString, sql);
        }

        static OpcoesTela Carrega(DataRow r)
        {
            return new OpcoesTela
            {
                COD = SqlMeta.I(r, "COD"),
                NOME = SqlMeta.S(r, "NOME"),
                SALVAR_ANTES = SqlMeta.B(r, "SALVAR_ANTES"),
                SALVAR_DEPOIS = SqlMeta.B(r, "SALVAR_DEPOIS"),
                NOME_FUNCAO = SqlMeta.S(r, "NOME_FUNCAO"),
                PARAM_FUN_BD = SqlMeta.S(r, "PARAM_FUN_BD"),
                CAMPOS_ATU_RETORNO = SqlMeta.S(r, "CAMPOS_ATU_RETORNO"),
                MSG_SUCESSO = SqlMeta.S(r, "MSG_SUCESSO"),
                URL_REDIRECT = SqlMeta.S(r, "URL_REDIRECT"),
                PARAM_URL = SqlMeta.S(r, "PARAM_URL")
            };
        }
    }
}
