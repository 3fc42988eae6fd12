using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// Balancete do mês: linhas de receita (BALANCETE_RECEITAS) e de despesa (BALANCETE_DESPESAS).
    /// </summary>
    public class Balancete
    {
        public List<Receita> LISTARECEITAS { get; set; } = new List<Receita>();
        public List<Despesa> LISTADESPESAS { get; set; } = new List<Despesa>();

        /// <summary>Lê as linhas da competência (MM/yyyy); filtro é um predicado SQL opcional.</summary>
        public void Get_Balancete(string competencia, string connectionString, string filtro)
        {
            LISTARECEITAS = new List<Receita>();
            LISTADESPESAS = new List<Despesa>();

            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT DESCRICAO_RECEITA, COMP_RECEITA, VR_RECEITA FROM BALANCETE_RECEITAS WHERE COMPETENCIA = @competencia"
                + SqlMeta.E(filtro) + " ORDER BY COD", "@competencia", (competencia ?? "").Trim()).Rows)
            {
                LISTARECEITAS.Add(new Receita
                {
                    DESCRICAO_RECEITA = SqlMeta.S(r, "DESCRICAO_RECEITA") ?? "",
                    COMP_RECEITA = SqlMeta.S(r, "COMP_RECEITA") ?? "",
                    VR_RECEITA = SqlMeta.D(r, "VR_RECEITA")
                });
            }

            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT DESCRICAO_DESPESA, COMP_DESPESA, VR_DESPESA FROM BALANCETE_DESPESAS WHERE COMPETENCIA = @competencia"
                + SqlMeta.E(filtro) + " ORDER BY COD", "@competencia", (competencia ?? "").Trim()).Rows)
            {
                LISTADESPESAS.Add(new Despesa
                {
                    DESCRICAO_DESPESA = SqlMeta.S(r, "DESCRICAO_DESPESA") ?? "",
                    COMP_DESPESA = SqlMeta.S(r, "COMP_DESPESA") ?? "",
                    VR_DESPESA = SqlMeta.D(r, "VR_DESPESA")
                });
            }
        }
    }

    /// <summary>Linha de receita do balancete.</summary>
    public class Receita
    {
        public string DESCRICAO_RECEITA { get; set; } = "";
        /// <summary>Competência a que a receita se refere.</summary>
        public string COMP_RECEITA { get; set; } = "";
        public decimal VR_RECEITA { get; set; }
    }

    /// <summary>Linha de despesa do balancete.</summary>
    public class Despesa
    {
        public string DESCRICAO_DESPESA { get; set; } = "";
        /// <summary>Competência a que a despesa se refere.</summary>
        public string COMP_DESPESA { get; set; } = "";
        public decimal VR_DESPESA { get; set; }
    }
}
