/*
 * Loads the web-service bindings stored in ZWS_TELA, chosen by screen, by table or by code, and
 * fills each one with its ZWS_TELA_PARAMETRO and ZWS_TELA_RETORNO rows through the shared Carrega
 * query. A loaded WsTela can then run its configured view, whose first row becomes VALORESVIEW, or
 * its configured procedure. Both take their SQL names and argument lists from the loaded strings
 * and their values from the caller. The lookup methods use no state of the instance they are
 * called on, and they always return new objects.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// Serviço web ligado a uma tela/tabela (ZWS_TELA), com seus parâmetros e retornos.
    /// </summary>
    public class WsTela
    {
        public int COD { get; set; }
        public string NOME { get; set; } = "";
        public int TABELA { get; set; }
        /// <summary>Código do serviço web (ZWEBSERVICE).</summary>
        public int WS { get; set; }
        /// <summary>Código do método do serviço (ZWEBSERVICE_METODO).</summary>
        public int SERVICO { get; set; }
        public bool PROCESSO { get; set; }
        public bool EXEC_ABRIR_TELA { get; set; }
        public bool EXEC_SALVAR_REGISTRO { get; set; }
        public bool EXEC_EDITAR_REGISTRO { get; set; }
        public bool EXEC_EXCLUIR_REGISTRO { get; set; }
        public bool EXEC_INSERIR_REGISTRO { get; set; }
        public int EXEC_CAMPO { get; set; }
        public string NOME_FUNCAO { get; set; } = "";
        public string PARAM_FUNCAO { get; set; } = "";
        public string NOME_FUNCAO_RET { get; set; } = "";
        public string PARAM_FUNC_RET { get; set; } = "";
        public string NOME_LIST_RET { get; set; } = "";
        /// <summary>
        /// Both lists start empty, so a WsTela built by hand or one with no child rows has empty
        /// lists, never null.
        /// </summary>
        public List<WsTelaParametro> PARAMETROS { get; set; } = new List<WsTelaParametro>();
        public List<WsTelaRetorno> RETORNOS { get; set; } = new List<WsTelaRetorno>();
        /// <summary>Null até ExecutaView rodar: a página só consulta a lista depois dela.</summary>
        public List<ValoresView> VALORESVIEW { get; set; }

        /// <summary>
        /// Convert.ToInt32 gives 0 for a null codTela and throws FormatException for text that is
        /// not a number. For example, "12" reads the services of screen 12 in COD order.
        /// </summary>
        public List<WsTela> GetServicosTela(string connectionString, string codTela)
        {
            return Carrega(connectionString, "TELA = @cod", Convert.ToInt32(codTela));
        }

        public List<WsTela> GetServicosTabela(string connectionString, string codTabela)
        {
            return Carrega(connectionString, "TABELA = @cod", Convert.ToInt32(codTabela));
        }

        /// <summary>
        /// Takes the code first and the connection string second, the reverse of the two list
        /// methods above, and gives null when no row has that COD.
        /// </summary>
        public WsTela GetServicoTela(string cod, string connectionString)
        {
            List<WsTela> lista = Carrega(connectionString, "COD = @cod", Convert.ToInt32(cod));
            return lista.Count > 0 ? lista[0] : null;
        }

        /// <summary>Roda NOME_FUNCAO com PARAM_FUNCAO (valores em pars) e guarda as colunas da primeira linha.</summary>
        public void ExecutaView(string connectionString, params object[] pars)
        {
            // The view's name and parameter list come from the loaded NOME_FUNCAO and
            // PARAM_FUNCAO, while the values come from pars, so a WsTela read with Carrega is
            // needed before this call.
            DataTable dt = SqlMeta.Visao(connectionString, NOME_FUNCAO, PARAM_FUNCAO, pars);
            // VALORESVIEW is replaced by a new list on every run, so values from an earlier run
            // never remain, and after a view with no rows it is empty rather than null.
            VALORESVIEW = new List<ValoresView>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataColumn col in dt.Columns)
                {
                    // Only row 0 is read, and column names are upper-cased, so a column "Nome" is
                    // stored with CAMPO "NOME" and lookups must use upper case.
                    VALORESVIEW.Add(new ValoresView { CAMPO = col.ColumnName.ToUpper(), VALOR = SqlMeta.Exibe(dt.Rows[0][col]) });
                }
            }
        }

        /// <summary>Executa o procedimento NOME_FUNCAO_RET com os argumentos de PARAM_FUNC_RET (valores em pars).</summary>
        public void ExecutaFuncao(string connectionString, params object[] pars)
        {
            // Trim drops the trailing space when the text from SqlMeta.Argumentos is empty,
            // leaving "EXEC name" alone; nothing is read back from the procedure.
            SqlMeta.Executa(connectionString, ("EXEC " + NOME_FUNCAO_RET + " " + SqlMeta.Argumentos(PARAM_FUNC_RET)).Trim(), pars);
        }

        private static List<WsTela> Carrega(string connectionString, string condicao, int cod)
        {
            List<WsTela> lista = new List<WsTela>();
            // condicao is always one of the three fixed predicates in this class, each of which
            // uses @cod, and the rows come back in COD order.
            DataTable dt = SqlMeta.Tabela(connectionString, "SELECT * FROM ZWS_TELA WHERE " + condicao + " ORDER BY COD", "@cod", cod);
            foreach (DataRow r in dt.Rows)
            {
                // Text columns are coalesced to "", so every string of a loaded WsTela is non-null
                // and can be compared or concatenated without checks.
                WsTela ws = new WsTela
                {
                    COD = SqlMeta.I(r, "COD"),
                    NOME = SqlMeta.S(r, "NOME") ?? "",
                    TABELA = SqlMeta.I(r, "TABELA"),
                    WS = SqlMeta.I(r, "WS"),
                    SERVICO = SqlMeta.I(r, "SERVICO"),
                    PROCESSO = SqlMeta.B(r, "PROCESSO"),
                    EXEC_ABRIR_TELA = SqlMeta.B(r, "EXEC_ABRIR_TELA"),
                    EXEC_SALVAR_REGISTRO = SqlMeta.B(r, "EXEC_SALVAR_REGISTRO"),
                    EXEC_EDITAR_REGISTRO = SqlMeta.B(r, "EXEC_EDITAR_REGISTRO"),
                    EXEC_EXCLUIR_REGISTRO = SqlMeta.B(r, "EXEC_EXCLUIR_REGISTRO"),
                    EXEC_INSERIR_REGISTRO = SqlMeta.B(r, "EXEC_INSERIR_REGISTRO"),
                    EXEC_CAMPO = SqlMeta.I(r, "EXEC_CAMPO"),
                    NOME_FUNCAO = SqlMeta.S(r, "NOME_FUNCAO") ?? "",
                    PARAM_FUNCAO = SqlMeta.S(r, "PARAM_FUNCAO") ?? "",
                    NOME_FUNCAO_RET = SqlMeta.S(r, "NOME_FUNCAO_RET") ?? "",
                    PARAM_FUNC_RET = SqlMeta.S(r, "PARAM_FUNC_RET") ?? "",
                    NOME_LIST_RET = SqlMeta.S(r, "NOME_LIST_RET") ?? ""
                };

                // Two more queries run for every service row, one for parameters and one for
                // returns, and both are ordered by COD. A list stays empty when no row refers to
                // ws.COD.
                foreach (DataRow p in SqlMeta.Tabela(connectionString, "SELECT * FROM ZWS_TELA_PARAMETRO WHERE WS_TELA = @ws ORDER BY COD", "@ws", ws.COD).Rows)
                {
                    ws.PARAMETROS.Add(new WsTelaParametro
                    {
                        PARAMETRO = SqlMeta.S(p, "PARAMETRO") ?? "",
                        CAMPO = SqlMeta.S(p, "CAMPO") ?? "",
                        PARAMETRO_TELA = SqlMeta.B(p, "PARAMETRO_TELA"),
                        VALOR_CAMPO = SqlMeta.S(p, "VALOR_CAMPO") ?? ""
                    });
                }

                foreach (DataRow t in SqlMeta.Tabela(connectionString, "SELECT * FROM ZWS_TELA_RETORNO WHERE WS_TELA = @ws ORDER BY COD", "@ws", ws.COD).Rows)
                {
                    ws.RETORNOS.Add(new WsTelaRetorno
                    {
                        PARAM_RETORNO = SqlMeta.S(t, "PARAM_RETORNO") ?? "",
                        EXIBIR_MSG_RET = SqlMeta.B(t, "EXIBIR_MSG_RET"),
                        ISLISTA = SqlMeta.B(t, "ISLISTA"),
                        ATU_PARAM_TELA = SqlMeta.S(t, "ATU_PARAM_TELA") ?? "",
                        CAMPOS_LISTA = SqlMeta.S(t, "CAMPOS_LISTA") ?? "",
                        ATU_BLOCK_TELA = SqlMeta.S(t, "ATU_BLOCK_TELA") ?? "",
                        SEPARADOR_LISTA = SqlMeta.S(t, "SEPARADOR_LISTA") ?? ""
                    });
                }

                lista.Add(ws);
            }
            return lista;
        }
    }

    /// <summary>Parâmetro enviado ao serviço (ZWS_TELA_PARAMETRO).</summary>
    public class WsTelaParametro
    {
        /// <summary>Nome do elemento no corpo SOAP.</summary>
        public string PARAMETRO { get; set; } = "";
        /// <summary>Controle da tela, ou texto com [campos] a substituir.</summary>
        public string CAMPO { get; set; } = "";
        public bool PARAMETRO_TELA { get; set; }
        public string VALOR_CAMPO { get; set; } = "";
    }

    /// <summary>Retorno do serviço e como ele atualiza a tela (ZWS_TELA_RETORNO).</summary>
    public class WsTelaRetorno
    {
        public string PARAM_RETORNO { get; set; } = "";
        public bool EXIBIR_MSG_RET { get; set; }
        public bool ISLISTA { get; set; }
        public string ATU_PARAM_TELA { get; set; } = "";
        public string CAMPOS_LISTA { get; set; } = "";
        public string ATU_BLOCK_TELA { get; set; } = "";
        public string SEPARADOR_LISTA { get; set; } = "";
    }

    /// <summary>Coluna (em maiúsculas) e valor da primeira linha da visão do serviço.</summary>
    public class ValoresView
    {
        public string CAMPO { get; set; } = "";
        public string VALOR { get; set; } = "";
    }
}
