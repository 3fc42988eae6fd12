/*
 * Writes one access row for a user, with the date and the time in separate columns.
 */
using System;

namespace Gestor.Classes
{
    /// <summary>Registro de acesso de um usuário (tabela ZLOG_ACESSO).</summary>
    public class logAcesso
    {
        public int USUARIO { get; set; }
        public DateTime DATA { get; set; }
        public TimeSpan HORA { get; set; }

        public void SalvaLog(string connectionString)
        {
            SqlMeta.Executa(connectionString,
                "INSERT INTO ZLOG_ACESSO (USUARIO, DATA, HORA) VALUES (@usuario, @data, @hora)",
                "@usuario", USUARIO, "@data", DATA, "@hora", HORA.ToString(@"hh\:mm\:ss"));
        }
    }
}
