using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>Feriado de dia e mês fixos (tabela ZFERIADOS).</summary>
    public class Feriados
    {
        public Feriados() { }

        /// <summary>Descrição e tipo ficam só na tabela; o código lê DIA e MES.</summary>
        public Feriados(int dia, int mes, string descricao, string tipo)
        {
            DIA = dia;
            MES = mes;
        }

        public int DIA { get; set; }
        public int MES { get; set; }

        public List<Feriados> Get_allFeriados(string connectionString, string filtro)
        {
            List<Feriados> lista = new List<Feriados>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString, "SELECT DIA, MES FROM ZFERIADOS WHERE 1=1" + SqlMeta.E(filtro) + " ORDER BY MES, DIA").Rows)
            {
                lista.Add(new Feriados() { DIA = SqlMeta.I(r, "DIA"), MES = SqlMeta.I(r, "MES") });
            }
            return lista;
        }
    }
}
