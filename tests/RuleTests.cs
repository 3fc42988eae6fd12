using System;
using System.Collections.Generic;
using System.Linq;
using Gestor.Classes;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Rules of Gestor.Classes that no page test reaches, against the stand-in database.</summary>
    public class RuleTests
    {
        static readonly string Cs = Stack.ConnectionString;

        static campos_dados Entrada(string nome, string valor)
        {
            return new campos_dados { NOME_CAMPO = nome, VALOR = valor };
        }

        /// <summary>
        /// Saving a record (campos_dados.SalvarDados): a column the screen has no field for (VALOR left null)
        /// keeps its stored value, and an empty field is stored as NULL. The screens' save tests give every
        /// column a field, so none reaches the kept column.
        /// </summary>
        [Fact]
        public void SavingWithCodKeepsTheFieldsNotShownAndStoresEmptyAsNull()
        {
            string nome = "T_" + Unico();
            Sql("CREATE TABLE [" + nome + "] (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL, SALARIO DECIMAL(12,2) NULL, SENHA NVARCHAR(50) NULL)");
            try
            {
                int cod = Insere("INSERT INTO [" + nome + "] (NOME, SALARIO, SENHA) VALUES ('Antes', 10.25, 'guardada')");
                var dados = new campos_dados();
                Assert.Equal(cod, dados.SalvarDados(new List<campos_dados> {
                    Entrada("COD", cod.ToString()), Entrada("NOME", "Depois"), Entrada("SALARIO", ""), Entrada("SENHA", null) }, nome, 1, Cs, false));

                List<campos_dados> lidos = dados.Get_Dados(nome, cod, Cs);
                Assert.Equal("Depois", lidos.Single(c => c.NOME_CAMPO == "NOME").VALOR);
                Assert.Equal("", lidos.Single(c => c.NOME_CAMPO == "SALARIO").VALOR);
                Assert.Equal("guardada", lidos.Single(c => c.NOME_CAMPO == "SENHA").VALOR);
            }
            finally
            {
                Sql("DROP TABLE [" + nome + "]");
            }
        }

        /// <summary>
        /// Automatic e-mails (EmailAuto): one keyed on a column, listed without keys (MailAuto.aspx without
        /// ?mail), has no recipients, so the seeded password reminder does not go to every user. The e-mail
        /// page tests always name the mail.
        /// </summary>
        [Fact]
        public void KeyedMailWithoutKeysHasNoRecipients()
        {
            int lembrete = Convert.ToInt32(Sql("SELECT MAIL_LEMBRAR_SENHA FROM ZSISTEMA"));
            var mail = new EmailAuto().Get_allMailAuto(Cs, "COD=" + lembrete, "").Single();
            Assert.Empty(mail.DESTINATARIOS);
        }

        /// <summary>
        /// Bank return (Retorno240): a line's nosso número "24" + 15 digits also finds a title stored without
        /// the modality and the leading zeros. The return-file page test stores the full number.
        /// </summary>
        [Fact]
        public void ReturnLineFindsATitleStoredWithoutModalityAndZeros()
        {
            string numero = new Random().Next(100000000, 999999999).ToString();
            int cod = Insere("INSERT INTO CONTAS_RECEBER (COD_AP, COD_CEDENTE, COMPETENCIA, VENCIMENTO, VALOR, NOSSO_NUMERO, PAGO) VALUES (0, 0, '12/2091', @v, 100, @nn, 0)",
                "@v", new DateTime(2091, 5, 10), "@nn", numero);
            try
            {
                Assert.True(new Retorno240 { NOSSONUMERO = "24" + numero.PadLeft(15, '0'), DATAPAGAMENTO = DateTime.Today, VALORPAGO = 100m }.BaixaTituloRetorno(Cs));
                Assert.True(Convert.ToBoolean(Sql("SELECT PAGO FROM CONTAS_RECEBER WHERE COD = @c", "@c", cod)));
            }
            finally
            {
                Sql("DELETE FROM CONTAS_RECEBER WHERE COD = @c", "@c", cod);
            }
        }
    }
}
