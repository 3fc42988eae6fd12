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
            DataTable dt = SqlMeta.Tabela(connectionString,
                "SELECT TOP 1 NOME, LOGO, SCRIPT_CSS, TELA_PRINCIPAL, TELA_HOME, EXIBE_LOGO_LOGIN, TELA_NOVO_USUARIO, " +
                "MAIL_LEMBRAR_SENHA, DIA_VENCIMENTO, AZURE FROM ZSISTEMA ORDER BY COD");
            if (dt.Rows.Count == 0)
            {
                return;
            }
            DataRow r = dt.Rows[0];
            NOME = DadosL2.Texto(r, "NOME");
            LOGO = DadosL2.Texto(r, "LOGO");
            SCRIPT_CSS = DadosL2.Texto(r, "SCRIPT_CSS");
            TELA_PRINCIPAL = DadosL2.Texto(r, "TELA_PRINCIPAL");
            TELA_HOME = DadosL2.Texto(r, "TELA_HOME");
            EXIBE_LOGO_LOGIN = DadosL2.Logico(r, "EXIBE_LOGO_LOGIN");
            TELA_NOVO_USUARIO = DadosL2.Inteiro(r, "TELA_NOVO_USUARIO");
            MAIL_LEMBRAR_SENHA = DadosL2.Inteiro(r, "MAIL_LEMBRAR_SENHA");
            DIA_VENCIMENTO = DadosL2.Inteiro(r, "DIA_VENCIMENTO");
            AZURE = DadosL2.Logico(r, "AZURE");
        }
    }
}
