/*
 * Exercises the program's mail sending end to end. Each test sets up rows through Sql and Insere,
 * drives pages with Browser, then reads the delivered message back with Mensagem and checks its
 * headers and its body through Corpo. Every test builds a unique lower-case name from ML and Unico
 * and uses it for logins, views, procedures or tables, so repeated runs do not collide, and
 * removes what it created in finally blocks. MailAuto/Apaga and Tela/ApagaTela are matching setup
 * and teardown pairs. NaTela runs one save-on-a-screen scenario, with Admin and SemRegistro
 * supplying how the screen is opened.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>The e-mail jobs through the started program; each reads the delivered message back from the maildir.</summary>
    public class EmailTests
    {
        [Fact]
        public void MailPageSendsTheTypedMessage()
        {
            // The copy address differs from the recipient only by a trailing c, so finding it in
            // X-RcptTo of the recipient's message shows both were recipients of the same message.
            string n = "ML" + Unico().ToLower(), destino = n + "@gestor.local", copia = n + "c@gestor.local";
            var b = new Browser();
            b.Login("ADMIN", "admin");
            b.Menu("Cadastros", "Envio de e-mail");
            b.Post(new Dictionary<string, string>
            {
                { "ctl00$MainContent$txtDestinatario", destino },
                { "ctl00$MainContent$txtCopia", copia },
                { "ctl00$MainContent$txtAssunto", "Assunto " + n },
                { "ctl00$MainContent$txtMensagem", "Texto " + n }
            }, button: "ctl00$MainContent$btnEnviar");
            Assert.Contains("Email enviado com sucesso", b.Html);
            string m = Mensagem(destino);
            Assert.Contains("Subject: Assunto " + n, m);
            Assert.Contains("gestor@gestor.local", m);
            // The typed text is searched in Corpo's result rather than the raw message, so a match
            // in a header cannot satisfy it.
            Assert.Contains("Texto " + n, Corpo(m));
            Assert.Matches("X-RcptTo: .*" + copia, m);
        }

        [Fact]
        public void MailPageRefusesAnEmptyAddress()
        {
            string n = "ML" + Unico().ToLower();
            var b = new Browser();
            b.Login("ADMIN", "admin");
            b.Menu("Cadastros", "Envio de e-mail");
            b.Post(new Dictionary<string, string>
            {
                { "ctl00$MainContent$txtDestinatario", "" },
                { "ctl00$MainContent$txtAssunto", "Assunto " + n },
                { "ctl00$MainContent$txtMensagem", "Texto " + n }
            }, button: "ctl00$MainContent$btnEnviar");
            // A refused send leaves the browser on Mail.aspx, and nothing carrying this test's
            // name is delivered.
            Assert.EndsWith("/Mail.aspx", b.Address.AbsolutePath);
            Assert.DoesNotContain("Email enviado com sucesso", b.Html);
            Assert.Empty(Mensagens(n, 5));
        }

        /// <summary>An automatic e-mail of the test's own sender account to the users of a view of its own (logins starting with n).</summary>
        static int MailAuto(string n, int remetente, string procedure)
        {
            // The view filters ZUSUARIO by the prefix n, so only users created by this test become
            // recipients; the view itself is also named n.
            Sql("CREATE VIEW " + n + " AS SELECT COD, NOME, EMAIL, USUARIO FROM ZUSUARIO WHERE USUARIO LIKE '" + n + "%'");
            // The key returned by Insere is what ZEMAIL_AUTO_CAMPO and the caller use to refer to
            // this mail.
            int mail = Insere("INSERT INTO ZEMAIL_AUTO (REMETENTE, ASSUNTO, TEXTO, COPIA_DESTINO, HTML, EXEC_PROCEDURE, VISAO_DESTINATARIOS, CAMPO_CHAVE) " +
                "VALUES (@r, 'Aviso', 'Seu login: #LOGIN#.', '', 0, @p, @v, '')", "@r", remetente, "@p", procedure, "@v", n);
            // Maps the #LOGIN# tag in TEXTO to each recipient row's USUARIO column, so every
            // message carries its own login.
            Sql("INSERT INTO ZEMAIL_AUTO_CAMPO (EMAIL_AUTO, CAMPOTAG, CAMPO) VALUES (@m, '#LOGIN#', 'USUARIO')", "@m", mail);
            return mail;
        }

        static void Apaga(string n, int mail)
        {
            // Field rows go before their ZEMAIL_AUTO row, then the view and every user whose login
            // starts with n, for example both na and nb.
            Sql("DELETE FROM ZEMAIL_AUTO_CAMPO WHERE EMAIL_AUTO = @m", "@m", mail);
            Sql("DELETE FROM ZEMAIL_AUTO WHERE COD = @m", "@m", mail);
            Sql("DROP VIEW " + n);
            Sql("DELETE FROM ZUSUARIO WHERE USUARIO LIKE @u", "@u", n + "%");
        }

        static int Usuario(string login)
        {
            // The stored password x is what the forgotten-password test expects to find in the
            // mail.
            return Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, NOME, EMAIL, ATIVO) VALUES (@u, 'x', 'Fulano', @e, 1)", "@u", login, "@e", login + "@gestor.local");
        }

        static int Conta()
        {
            // Each call adds a new sender account, whose key the caller must delete afterwards.
            return Insere("INSERT INTO ZEMAIL (NOME, EMAIL, HOST, PORTA, USUARIO, SENHA, USA_SSL) VALUES ('ML', 'gestor@gestor.local', '127.0.0.1', 2525, '', '', 0)");
        }

        [Fact]
        public void MailAutoSendsToEachRecipientWithItsFieldsThenRunsTheProcedure()
        {
            string n = "ML" + Unico().ToLower();
            Usuario(n + "a");
            Usuario(n + "b");
            int conta = Conta();
            // The procedure renames every user with the prefix, and the count of 2 below shows the
            // one named in EXEC_PROCEDURE ran over both.
            Sql("CREATE PROCEDURE " + n + " AS UPDATE ZUSUARIO SET NOME = 'Avisado' WHERE USUARIO LIKE '" + n + "%'");
            int mail = MailAuto(n, conta, n);
            try
            {
                var b = new Browser();
                // MailAuto.aspx is fetched without logging in.
                b.Get("MailAuto.aspx?mail=" + mail);
                Assert.Contains("Seu login: " + n + "a.", Corpo(Mensagem(n + "a@gestor.local")));
                Assert.Contains("Seu login: " + n + "b.", Corpo(Mensagem(n + "b@gestor.local")));
                Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ZUSUARIO WHERE NOME = 'Avisado' AND USUARIO LIKE @u", "@u", n + "%")));
            }
            finally
            {
                Apaga(n, mail);
                // Apaga does not know about the procedure or the account, so they are removed
                // here.
                Sql("DROP PROCEDURE " + n);
                Sql("DELETE FROM ZEMAIL WHERE COD = @c", "@c", conta);
            }
        }

        [Fact]
        public void MailAutoShowsTheErrorOfAMailWithoutSender()
        {
            string n = "ML" + Unico().ToLower();
            Usuario(n + "a");
            // REMETENTE -1 gives the mail without a sender that this test names, and an empty
            // procedure name.
            int mail = MailAuto(n, -1, "");
            try
            {
                var b = new Browser();
                b.Get("MailAuto.aspx?mail=" + mail);
                // On this failure the page stays on MailAuto.aspx and reports through a script
                // alert.
                Assert.EndsWith("/MailAuto.aspx", b.Address.AbsolutePath);
                Assert.Contains("alert(", b.Html);
                Assert.Empty(Mensagens(n, 5));
            }
            finally
            {
                Apaga(n, mail);
            }
        }

        [Fact]
        public void ForgotPasswordSendsTheUserHisPasswordAndRefusesAnUnknownOne()
        {
            string n = "ML" + Unico().ToLower();
            Usuario(n);
            try
            {
                var b = new Browser();
                b.Get("login.aspx");
                b.Get("login.aspx");
                // An empty post that targets the link raises its postback, which opens the
                // reminder panel.
                b.Post(new Dictionary<string, string>(), target: "ctl00$MainContent$LoginUser$lnkLembrarSenha");
                b.Post(new Dictionary<string, string> { { "ctl00$MainContent$ucLembrarSenha$txtEmail", n + "@gestor.local" } },
                    button: "ctl00$MainContent$ucLembrarSenha$btnEnviar");
                Assert.Contains("Sua senha foi enviada por email com sucesso.", b.Html);
                // The mail must carry both the login and the password x stored by Usuario.
                Assert.Contains("seu login é " + n + " e sua senha é x.", Corpo(Mensagem(n + "@gestor.local")));

                // Putting nao in front of the address makes it match no user, and the same panel
                // then reports this.
                b.Post(new Dictionary<string, string> { { "ctl00$MainContent$ucLembrarSenha$txtEmail", "nao" + n + "@gestor.local" } },
                    button: "ctl00$MainContent$ucLembrarSenha$btnEnviar");
                Assert.Contains("Usuário não encontrado", b.Html);
            }
            finally
            {
                Sql("DELETE FROM ZUSUARIO WHERE USUARIO = @u", "@u", n);
            }
        }

        /// <summary>
        /// A table n of the test's own (NOME, EMAIL) with a screen on it whose ENVIAR_EMAIL event mails the saved
        /// record "Bem-vindo, #NOME#." through the e-mail it returns in mail.
        /// </summary>
        static int Tela(string n, int conta, out int mail)
        {
            // A real table named n is created and registered with its three columns, so the
            // screen's generic form renders the txt + n + column inputs that NaTela posts.
            Sql("CREATE TABLE " + n + " (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL, EMAIL NVARCHAR(200) NULL)");
            int tabela = Insere("INSERT INTO ZTABELAS (NOME) VALUES (@n)", "@n", n);
            // One parameterised statement serves all three fields: COD is not editable, and ORDEM
            // gives the order 0, 1, 2.
            string campo = "INSERT INTO ZCAMPOS (COD_TABELA, NOME_CAMPO, NOME_CAPTION, TIPO_CAMPO, VISIVEL, EDITAVEL, ORDEM) VALUES (@t, @c, @c, 1, 1, @e, @o)";
            Sql(campo, "@t", tabela, "@c", "COD", "@e", 0, "@o", 0);
            Sql(campo, "@t", tabela, "@c", "NOME", "@e", 1, "@o", 1);
            Sql(campo, "@t", tabela, "@c", "EMAIL", "@e", 1, "@o", 2);
            int tela = Insere("INSERT INTO ZTELA (NOME, TIPO_TELA, TABELA_MESTRE, TITULO_MESTRE) VALUES (@n, 1, @t, @n)", "@n", n, "@t", tabela);
            // CAMPO_CHAVE COD ties the mail to the saved record's key, and VISAO_DESTINATARIOS
            // names the table itself as the source of recipients.
            mail = Insere("INSERT INTO ZEMAIL_AUTO (REMETENTE, ASSUNTO, TEXTO, COPIA_DESTINO, HTML, VISAO_DESTINATARIOS, CAMPO_CHAVE) " +
                "VALUES (@r, 'Cadastro', 'Bem-vindo, #NOME#.', '', 0, @v, 'COD')", "@r", conta, "@v", n);
            Sql("INSERT INTO ZEMAIL_AUTO_CAMPO (EMAIL_AUTO, CAMPOTAG, CAMPO) VALUES (@m, '#NOME#', 'NOME')", "@m", mail);
            // The event's parameter is the mail key in brackets, for example [57] for mail 57;
            // USAREG 1 is what SemRegistro later sets to 0.
            Sql("INSERT INTO ZEVENTOS_TELA (COD_TELA, ACAO, NOME_EVENTO, PARAMETROS, USAREG) VALUES (@t, 1, '[SendMail]', @p, 1)", "@t", tela, "@p", "[" + mail + "]");
            return tela;
        }

        static void ApagaTela(string n, int tela, int mail)
        {
            // The event and the screen are deleted before the metadata they point at, and the
            // physical table is dropped last.
            Sql("DELETE FROM ZEVENTOS_TELA WHERE COD_TELA = @t", "@t", tela);
            Sql("DELETE FROM ZTELA WHERE COD = @t", "@t", tela);
            Sql("DELETE FROM ZCAMPOS WHERE COD_TABELA IN (SELECT COD FROM ZTABELAS WHERE NOME = @n)", "@n", n);
            Sql("DELETE FROM ZTABELAS WHERE NOME = @n", "@n", n);
            Sql("DELETE FROM ZEMAIL_AUTO_CAMPO WHERE EMAIL_AUTO = @m", "@m", mail);
            Sql("DELETE FROM ZEMAIL_AUTO WHERE COD = @m", "@m", mail);
            Sql("DROP TABLE " + n);
        }

        /// <summary>Opens a screen of the test's own (abre), saves a new record there with the button prefixo + botao; its mail arrives.</summary>
        static void NaTela(Func<string, int, Browser> abre, string prefixo, string botao)
        {
            string n = "ML" + Unico().ToLower();
            int conta = Conta(), mail;
            int tela = Tela(n, conta, out mail);
            // The current new-user screen is saved so that the finally block can restore it if
            // abre changes it.
            object novoUsuario = Sql("SELECT TELA_NOVO_USUARIO FROM ZSISTEMA");
            try
            {
                // abre receives the name and the screen key, and returns a browser already on the
                // form.
                var b = abre(n, tela);
                // Field names are prefixo + txt + n + column, for example
                // ctl00$MainContent$txtmlabcNOME when n is mlabc.
                b.Post(new Dictionary<string, string>
                {
                    { prefixo + "txt" + n + "NOME", "Fulano " + n },
                    { prefixo + "txt" + n + "EMAIL", n + "@gestor.local" }
                }, button: prefixo + botao);
                Assert.Contains("Informação salva com sucesso!", b.Html);
                // The greeting must come back with the typed NOME in place of #NOME#.
                Assert.Contains("Bem-vindo, Fulano " + n + ".", Corpo(Mensagem(n + "@gestor.local")));
            }
            finally
            {
                // The old value is restored only where the setting still points at this screen, so
                // a value that changed for another reason is left alone.
                Sql("UPDATE ZSISTEMA SET TELA_NOVO_USUARIO = @a WHERE TELA_NOVO_USUARIO = @t", "@a", novoUsuario, "@t", tela);
                ApagaTela(n, tela, mail);
                Sql("DELETE FROM ZEMAIL WHERE COD = @c", "@c", conta);
            }
        }

        static Browser Admin(string pagina)
        {
            var b = new Browser();
            b.Login("ADMIN", "admin");
            b.Get(pagina);
            return b;
        }

        /// <summary>abre after the screen's event is set to go without the record and its mail to every row of its view.</summary>
        static Func<string, int, Browser> SemRegistro(Func<string, int, Browser> abre)
        {
            return (n, tela) =>
            {
                // Both updates run in one batch, USAREG 0 on the event and an empty CAMPO_CHAVE on
                // the mail, so the mail goes to every row of the view. With only the saved row in
                // the table, the same greeting still arrives.
                Sql("UPDATE ZEVENTOS_TELA SET USAREG = 0 WHERE COD_TELA = @t; UPDATE ZEMAIL_AUTO SET CAMPO_CHAVE = '' WHERE VISAO_DESTINATARIOS = @n", "@t", tela, "@n", n);
                return abre(n, tela);
            };
        }

        [Fact]
        public void SavingOnCadastroMestreASendsTheEventsMail()
        {
            // Runs the scenario twice, once with the record and once without it, each with its own
            // new name and rows.
            NaTela((n, tela) => Admin("CadastroMestreA.aspx?tela=" + tela), "ctl00$MainContent$", "btnSalvarMestre");
            NaTela(SemRegistro((n, tela) => Admin("CadastroMestreA.aspx?tela=" + tela)), "ctl00$MainContent$", "btnSalvarMestre");
        }

        [Fact]
        public void SavingOnCadastroMestreDetalheASendsTheEventsMail()
        {
            NaTela((n, tela) => Admin("CadastroMestreDetalheA.aspx?tela=" + tela), "ctl00$MainContent$", "btnSalvarMestre");
            NaTela(SemRegistro((n, tela) => Admin("CadastroMestreDetalheA.aspx?tela=" + tela)), "ctl00$MainContent$", "btnSalvarMestre");
        }

        [Fact]
        public void SigningUpOnLoginSendsTheEventsMail()
        {
            NaTela((n, tela) =>
            {
                // The sign-up form on login.aspx uses whichever screen is set as
                // TELA_NOVO_USUARIO; NaTela restores the old value.
                Sql("UPDATE ZSISTEMA SET TELA_NOVO_USUARIO = @t", "@t", tela);
                var b = new Browser();
                b.Get("login.aspx");
                b.Get("login.aspx");
                // The btnCadastro postback opens the sign-up form, whose controls sit under the
                // CadastroUser prefix.
                b.Post(new Dictionary<string, string>(), button: "ctl00$MainContent$LoginUser$btnCadastro");
                return b;
            }, "ctl00$MainContent$CadastroUser$", "btnSalvar");
        }

        [Fact]
        public void SigningUpOnLoginFiltersADependentListByATypedNameWithAQuote()
        {
            string n = "ML" + Unico().ToLower(), p = "ctl00$MainContent$CadastroUser$";
            Sql("CREATE TABLE " + n + " (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL, AMIGO INT NULL, GRUPO INT NULL, CHEFE INT NULL)");
            // Seeds the lists with two rows, one whose name holds a quote, doubled inside the SQL
            // literal.
            Sql("INSERT INTO " + n + " (NOME) VALUES ('O''Brien'), ('Silva')");
            int tabela = Insere("INSERT INTO ZTABELAS (NOME) VALUES (@n)", "@n", n);
            string campo = "INSERT INTO ZCAMPOS (COD_TABELA, NOME_CAMPO, NOME_CAPTION, TIPO_CAMPO, VISIVEL, EDITAVEL, TABELA_REL, CAMPO_REL, " +
                "FILTRO_RELACAO, PARAMETRO_FILTRO, CAMPO_ATUALIZAR, ORDEM) VALUES (@t, @c, @c, @k, 1, 1, @t, @r, @f, @p, @a, 0)";
            // Every field relates back to this same table through TABELA_REL, and the key of NOME
            // is the CAMPO_REL of the lists that follow.
            int nome = Insere(campo, "@t", tabela, "@c", "NOME", "@k", 1, "@r", 0, "@f", null, "@p", null, "@a", 0);
            // The AMIGO filter excludes the row whose NOME equals @NM, which PARAMETRO_FILTRO
            // binds to the typed NOME; a typed quote must not break it.
            int amigo = Insere(campo, "@t", tabela, "@c", "AMIGO", "@k", 2, "@r", nome, "@f", "NOME <> '@NM'", "@p", "@NM=NOME", "@a", 0);
            // GRUPO names AMIGO in CAMPO_ATUALIZAR, so changing GRUPO refreshes the AMIGO list.
            Sql(campo, "@t", tabela, "@c", "GRUPO", "@k", 2, "@r", nome, "@f", null, "@p", null, "@a", amigo);
            int tela = Insere("INSERT INTO ZTELA (NOME, TIPO_TELA, TABELA_MESTRE, TITULO_MESTRE, EXIBE_PESQUISA, EXIBE_CADASTRO) VALUES (@n, 1, @t, @n, 1, 1)", "@n", n, "@t", tabela);
            object novoUsuario = Sql("SELECT TELA_NOVO_USUARIO FROM ZSISTEMA");
            // Cuts just the AMIGO select out of the HTML, matching lazily up to its closing tag,
            // so the checks see only its options.
            Func<Browser, string> amigos = b => Regex.Match(b.Html, "<select[^>]*name=\"[^\"]*ddl" + n + "AMIGO\".*?</select>", RegexOptions.Singleline).Value;
            Func<Browser> cadastro = () =>
            {
                var b = new Browser();
                b.Get("login.aspx");
                b.Get("login.aspx");
                b.Post(new Dictionary<string, string>(), button: "ctl00$MainContent$LoginUser$btnCadastro");
                return b;
            };
            try
            {
                // CHEFE, like GRUPO, refreshes AMIGO, and its kind renders the lookup grid checked
                // below.
                Sql(campo, "@t", tabela, "@c", "CHEFE", "@k", 19, "@r", nome, "@f", null, "@p", null, "@a", amigo);
                Sql("UPDATE ZSISTEMA SET TELA_NOVO_USUARIO = @t", "@t", tela);
                // Choosing a group, or picking a chief in its lookup on the screen itself, lists the friends other than the name typed.
                var grupo = cadastro();
                Assert.Contains("id=\"ctl00_MainContent_CadastroUser_lk" + n + "CHEFE_gvLockup\"", grupo.Html);
                // Takes the option value of the row without a quote, from the first list that
                // shows it.
                string silva = Regex.Match(grupo.Html, "<option value=\"(\\d+)\">Silva</option>").Groups[1].Value;
                // Posting with GRUPO as the event target raises its change postback while the
                // quoted name is typed.
                grupo.Post(new Dictionary<string, string> { { p + "txt" + n + "NOME", "O'Brien" }, { p + "ddl" + n + "GRUPO", silva } }, target: p + "ddl" + n + "GRUPO");
                // The setting is restored before the second path, which opens the same screen
                // through CadastroMestreA as an administrator.
                Sql("UPDATE ZSISTEMA SET TELA_NOVO_USUARIO = @a WHERE TELA_NOVO_USUARIO = @t", "@a", novoUsuario, "@t", tela);
                var chefe = Admin("CadastroMestreA.aspx?tela=" + tela);
                // Select$0 as the event argument picks the first row of the chief lookup grid,
                // which triggers the same refresh by the other path.
                chefe.Post(new Dictionary<string, string> { { "ctl00$MainContent$txt" + n + "NOME", "O'Brien" }, { "__EVENTARGUMENT", "Select$0" } }, target: "ctl00$MainContent$lk" + n + "CHEFE$gvLockup");
                foreach (var b in new[] { grupo, chefe })
                {
                    Assert.Contains(">Silva</option>", amigos(b));
                    // Only the part after the quote is searched, so the check holds however the
                    // quote is encoded in the HTML.
                    Assert.DoesNotContain("Brien", amigos(b));
                }
            }
            finally
            {
                // Restores the setting again in case the failure happened before the restore
                // inside try.
                Sql("UPDATE ZSISTEMA SET TELA_NOVO_USUARIO = @a WHERE TELA_NOVO_USUARIO = @t", "@a", novoUsuario, "@t", tela);
                Sql("DELETE FROM ZTELA WHERE COD = @t", "@t", tela);
                Sql("DELETE FROM ZCAMPOS WHERE COD_TABELA = @t; DELETE FROM ZTABELAS WHERE COD = @t", "@t", tabela);
                Sql("DROP TABLE " + n);
            }
        }
    }
}
