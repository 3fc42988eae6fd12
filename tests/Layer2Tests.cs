using System;
using System.Collections.Generic;
using System.Linq;
using Gestor.Classes;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Rules of the layer-2 types (users, menus, access log, e-mail) against the stand-in database.</summary>
    public class Layer2Tests
    {
        static readonly string Cs = Stack.ConnectionString;

        [Fact]
        public void UnknownLoginGivesNull()
        {
            Assert.Null(new Usuario().Get_Usuario("NINGUEM" + Unico(), Cs));
        }

        [Fact]
        public void KnownLoginGivesItsFlags()
        {
            string login = "T2U" + Unico();
            int cod = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, ATIVO, LOG, ALTERAR_SENHA_LOGIN, FILTRAR_TELA) VALUES (@u, 'segredo', 1, 0, 1, 1)", "@u", login);
            try
            {
                Usuario u = new Usuario().Get_Usuario(login, Cs);
                Assert.NotNull(u);
                Assert.Equal(cod, u.COD);
                Assert.Equal(login, u.USUARIO);
                Assert.Equal("segredo", u.SENHA);
                Assert.True(u.ATIVO);
                Assert.False(u.LOG);
                Assert.True(u.ALTERAR_SENHA_LOGIN);
                Assert.True(u.FILTRAR_TELA);
            }
            finally
            {
                Sql("DELETE FROM ZUSUARIO WHERE COD = @c", "@c", cod);
            }
        }

        [Fact]
        public void LoginIgnoresCaseAndKeepsTheStoredName()
        {
            string login = "T2U" + Unico();
            int cod = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, ATIVO) VALUES (@u, 'x', 1)", "@u", login);
            try
            {
                Usuario u = new Usuario().Get_Usuario(login.ToLower(), Cs);
                Assert.NotNull(u);
                Assert.Equal(login, u.USUARIO);
            }
            finally
            {
                Sql("DELETE FROM ZUSUARIO WHERE COD = @c", "@c", cod);
            }
        }

        [Fact]
        public void LoginCipherRoundTrips()
        {
            var c = new CriptografiaBll();
            string cifrado = c.EncryptLogin("Senha#1");
            Assert.NotEqual("Senha#1", cifrado);
            Assert.Equal("Senha#1", c.DecryptLogin(cifrado));
        }

        [Fact]
        public void AccessLogRowIsWritten()
        {
            int usuario = -new Random().Next(1000, 1000000);
            try
            {
                new logAcesso() { USUARIO = usuario, DATA = new DateTime(2024, 5, 6, 10, 11, 12), HORA = new TimeSpan(10, 11, 12) }.SalvaLog(Cs);
                Assert.Equal("10:11:12", Convert.ToString(Sql("SELECT HORA FROM ZLOG_ACESSO WHERE USUARIO = @u", "@u", usuario)));
            }
            finally
            {
                Sql("DELETE FROM ZLOG_ACESSO WHERE USUARIO = @u", "@u", usuario);
            }
        }

        [Fact]
        public void MenuItemsAreListedPerUser()
        {
            string n = Unico();
            int menu = Insere("INSERT INTO ZMENU (NOME) VALUES (@n)", "@n", "T2M" + n);
            int itemA = Insere("INSERT INTO ZMENU_ITEM (NOME, MENU_PAI) VALUES ('Item a', @m)", "@m", menu);
            int itemB = Insere("INSERT INTO ZMENU_ITEM (NOME, MENU_PAI) VALUES ('Item b', @m)", "@m", menu);
            int liberado = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, ATIVO) VALUES (@u, 'x', 1)", "@u", "T2G" + n);
            int recusado = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, ATIVO) VALUES (@u, 'x', 1)", "@u", "T2R" + n);
            Sql("INSERT INTO ZMENU_ITEM_ACESSO (COD_MENU_ITEM, COD_USUARIO) VALUES (@i, @u)", "@i", itemA, "@u", liberado);
            try
            {
                string filtro = string.Format("MENU_PAI={0}", menu);
                Assert.Equal(new[] { itemA, itemB }, new menuItem().Get_allMenuItens(0, Cs, filtro).Select(i => i.COD).ToArray());
                Assert.Equal(new[] { itemA }, new menuItem().Get_allMenuItens(liberado, Cs, filtro).Select(i => i.COD).ToArray());
                Assert.Empty(new menuItem().Get_allMenuItens(recusado, Cs, filtro));
            }
            finally
            {
                Sql("DELETE FROM ZMENU_ITEM_ACESSO WHERE COD_MENU_ITEM = @i", "@i", itemA);
                Sql("DELETE FROM ZMENU_ITEM WHERE MENU_PAI = @m", "@m", menu);
                Sql("DELETE FROM ZMENU WHERE COD = @m", "@m", menu);
                Sql("DELETE FROM ZUSUARIO WHERE COD IN (@a, @b)", "@a", liberado, "@b", recusado);
            }
        }

        [Fact]
        public void PageAccessIsFoundByUrlWithItsExclusiveList()
        {
            string n = Unico();
            int menu = Insere("INSERT INTO ZMENU (NOME) VALUES (@n)", "@n", "T2M" + n);
            int item = Insere("INSERT INTO ZMENU_ITEM (NOME, MENU_PAI, URL_CUSTOM, ACESSO_EXCLUSIVO) VALUES ('Pagina', @m, @url, '7, 9')",
                "@m", menu, "@url", "~/Pasta/T2" + n + ".aspx");
            int liberado = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, ATIVO) VALUES (@u, 'x', 1)", "@u", "T2G" + n);
            int recusado = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, ATIVO) VALUES (@u, 'x', 1)", "@u", "T2R" + n);
            Sql("INSERT INTO ZMENU_ITEM_ACESSO (COD_MENU_ITEM, COD_USUARIO) VALUES (@i, @u)", "@i", item, "@u", liberado);
            try
            {
                // As the pages pass it: Request.RawUrl without its leading slash.
                string url = "Pasta/T2" + n + ".aspx?x=1";
                menuItem achado = new menuItem().GetMenuItem(liberado, url, Cs);
                Assert.Equal(item, achado.COD);
                Assert.Equal("7, 9", achado.ACESSO_EXCLUSIVO);
                Assert.Equal(0, new menuItem().GetMenuItem(recusado, url, Cs).COD);
                Assert.True(new menuItem().PermiteAcesso(liberado, url, Cs));
                Assert.False(new menuItem().PermiteAcesso(recusado, url, Cs));
            }
            finally
            {
                Sql("DELETE FROM ZMENU_ITEM_ACESSO WHERE COD_MENU_ITEM = @i", "@i", item);
                Sql("DELETE FROM ZMENU_ITEM WHERE COD = @i", "@i", item);
                Sql("DELETE FROM ZMENU WHERE COD = @m", "@m", menu);
                Sql("DELETE FROM ZUSUARIO WHERE COD IN (@a, @b)", "@a", liberado, "@b", recusado);
            }
        }

        [Fact]
        public void AutomaticMailIsDeliveredWithTheFieldsReplaced()
        {
            string n = Unico();
            string login = "T2E" + n, destino = "t2-" + n.ToLower() + "@gestor.local";
            int conta = Insere("INSERT INTO ZEMAIL (NOME, EMAIL, HOST, PORTA, USUARIO, SENHA, USA_SSL) VALUES ('Teste', 'gestor@gestor.local', '127.0.0.1', 2525, '', '', 0)");
            int usuario = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, NOME, EMAIL, ATIVO) VALUES (@u, 'x', 'Fulano', @e, 1)", "@u", login, "@e", destino);
            int mail = Insere("INSERT INTO ZEMAIL_AUTO (REMETENTE, ASSUNTO, TEXTO, COPIA_DESTINO, HTML, VISAO_DESTINATARIOS, CAMPO_CHAVE) " +
                "VALUES (@r, 'Acesso', 'Seu login: #LOGIN#.', '', 0, 'ZUSUARIO', 'COD')", "@r", conta);
            int campo = Insere("INSERT INTO ZEMAIL_AUTO_CAMPO (EMAIL_AUTO, CAMPOTAG, CAMPO) VALUES (@m, '#LOGIN#', 'USUARIO')", "@m", mail);
            try
            {
                // As Base.SendMail(codMail, codReg) does.
                List<EmailAuto> lista = new EmailAuto().Get_allMailAuto(Cs, string.Format("COD={0}", mail), usuario.ToString());
                EmailAuto auto = Assert.Single(lista);
                Destinatario dest = Assert.Single(auto.DESTINATARIOS);
                Assert.Equal(destino, dest.EMAIL);
                Email eml = new Email().Get_EmailByCod(auto.REMETENTE, Cs);
                string texto = auto.TEXTO;
                foreach (CamposReplace rp in dest.CAMPOSR)
                {
                    texto = texto.Replace(rp.CAMPOTAG, rp.VALOR);
                }
                eml.EnviarEmail(dest.EMAIL, dest.NOME, auto.ASSUNTO, texto, auto.COPIA_DESTINO, auto.HTML);

                string recebido = Corpo(Mensagem(destino));
                Assert.Contains("Seu login: " + login + ".", recebido);
                Assert.DoesNotContain("#LOGIN#", recebido);
            }
            finally
            {
                Sql("DELETE FROM ZEMAIL_AUTO_CAMPO WHERE COD = @c", "@c", campo);
                Sql("DELETE FROM ZEMAIL_AUTO WHERE COD = @c", "@c", mail);
                Sql("DELETE FROM ZUSUARIO WHERE COD = @c", "@c", usuario);
                Sql("DELETE FROM ZEMAIL WHERE COD = @c", "@c", conta);
            }
        }

        [Fact]
        public void KeyedMailWithoutKeysHasNoRecipients()
        {
            // MailAuto.aspx without ?mail lists every automatic e-mail with no values: the seeded
            // password reminder, keyed on the user's e-mail, must not go to every user.
            int lembrete = Convert.ToInt32(Sql("SELECT MAIL_LEMBRAR_SENHA FROM ZSISTEMA"));
            var mail = new EmailAuto().Get_allMailAuto(Cs, "COD=" + lembrete, "").Single();
            Assert.Empty(mail.DESTINATARIOS);
        }
    }
}
