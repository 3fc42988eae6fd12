using System;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>Usuário do sistema (tabela ZUSUARIO); a senha fica em claro, como o login a compara.</summary>
    [Serializable]
    public class Usuario
    {
        public int COD { get; set; }
        public string USUARIO { get; set; }
        public string SENHA { get; set; }
        public bool ATIVO { get; set; }
        public bool LOG { get; set; }
        public bool ALTERAR_SENHA_LOGIN { get; set; }
        public bool FILTRAR_TELA { get; set; }

        /// <summary>
        /// Usuário pelo login, sem diferenciar maiúsculas; USUARIO volta como gravado (o código compara com "ADMIN").
        /// Null quando não existe.
        /// </summary>
        public Usuario Get_Usuario(string login, string connectionString)
        {
            DataTable dt = SqlMeta.Tabela(connectionString,
                "SELECT COD, USUARIO, SENHA, ATIVO, LOG, ALTERAR_SENHA_LOGIN, FILTRAR_TELA FROM ZUSUARIO " +
                "WHERE UPPER(USUARIO) = UPPER(@login) ORDER BY COD", "@login", login ?? "");
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow r = dt.Rows[0];
            return new Usuario()
            {
                COD = SqlMeta.I(r, "COD"),
                USUARIO = SqlMeta.S(r, "USUARIO") ?? "",
                SENHA = SqlMeta.S(r, "SENHA") ?? "",
                ATIVO = SqlMeta.B(r, "ATIVO"),
                LOG = SqlMeta.B(r, "LOG"),
                ALTERAR_SENHA_LOGIN = SqlMeta.B(r, "ALTERAR_SENHA_LOGIN"),
                FILTRAR_TELA = SqlMeta.B(r, "FILTRAR_TELA")
            };
        }

        /// <summary>Grava a nova senha do usuário e desliga ALTERAR_SENHA_LOGIN.</summary>
        public void AlterarSenha(string senha, string connectionString)
        {
            SqlMeta.Executa(connectionString, "UPDATE ZUSUARIO SET SENHA = @senha, ALTERAR_SENHA_LOGIN = 0 WHERE COD = @cod",
                "@senha", senha, "@cod", COD);
            SENHA = senha;
            ALTERAR_SENHA_LOGIN = false;
        }
    }
}
