/*
 * Loads the system-wide settings from the ZSISTEMA table into this object. The caller creates it
 * and then calls GetConfiguracao once with a connection string, which overwrites the properties in
 * place from a single row.
 */
using System;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>Configurações do sistema (tabela ZSISTEMA, uma linha).</summary>
    [Serializable]
    public class Sistema
    {
        public string NOME { get; set; }
        public string LOGO { get; set; }
        public string SCRIPT_CSS { get; set; }
        public string TELA_PRINCIPAL { get; set; }
        public string TELA_HOME { get; set; }
        public bool EXIBE_LOGO_LOGIN { get; set; }
        public int TELA_NOVO_USUARIO { get; set; }
        public int MAIL_LEMBRAR_SENHA { get; set; }
        public int DIA_VENCIMENTO { get; set; }
        public bool AZURE { get; set; }

        /// <summary>Preenche este objeto com a primeira linha de ZSISTEMA; sem linha, fica como está.</summary>
        public void GetConfiguracao(string connectionString)
        {
            // TOP 1 with ORDER BY COD takes the row with the lowest COD, so any further rows in
            // ZSISTEMA are ignored.
            DataTable dt = SqlMeta.Tabela(connectionString,
                "SELECT TOP 1 NOME, LOGO, SCRIPT_CSS, TELA_PRINCIPAL, TELA_HOME, EXIBE_LOGO_LOGIN, TELA_NOVO_USUARIO, " +
                "MAIL_LEMBRAR_SENHA, DIA_VENCIMENTO, AZURE FROM ZSISTEMA ORDER BY COD");
            // With no row the method returns before touching any property, so defaults or values
            // set earlier stay as they are.
            if (dt.Rows.Count == 0)
            {
                return;
            }
            DataRow r = dt.Rows[0];
            // A null from SqlMeta.S becomes an empty string, so text settings never come out null.
            // The bool and int settings take whatever SqlMeta.B and SqlMeta.I return.
            NOME = SqlMeta.S(r, "NOME") ?? "";
            LOGO = SqlMeta.S(r, "LOGO") ?? "";
            SCRIPT_CSS = SqlMeta.S(r, "SCRIPT_CSS") ?? "";
            TELA_PRINCIPAL = SqlMeta.S(r, "TELA_PRINCIPAL") ?? "";
            TELA_HOME = SqlMeta.S(r, "TELA_HOME") ?? "";
            EXIBE_LOGO_LOGIN = SqlMeta.B(r, "EXIBE_LOGO_LOGIN");
            TELA_NOVO_USUARIO = SqlMeta.I(r, "TELA_NOVO_USUARIO");
            MAIL_LEMBRAR_SENHA = SqlMeta.I(r, "MAIL_LEMBRAR_SENHA");
            DIA_VENCIMENTO = SqlMeta.I(r, "DIA_VENCIMENTO");
            AZURE = SqlMeta.B(r, "AZURE");
        }
    }
}
