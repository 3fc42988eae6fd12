using System;
using System.Collections.Generic;
using System.Configuration;//connection string
using System.Web.UI;//Page
using System.Web.UI.WebControls;
using ComumWeb;
using System.Data;
using System.Xml;
using System.Net;
using Gestor.Classes;
using AjaxControlToolkit;
using System.CodeDom;

namespace Gestor
{
    public partial class Base : Page
    {
        // connection string setada no web.config
        string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

        /// <summary>
        /// Devido ao tipo de retorno do leitor xml - para usar o c# é necessário converter o resultado para datatable, que é mais fácil de usar o linq
        /// </summary>
        /// <param name="xnl"></param>
        /// <param name="CamposLista"></param>
        public DataTable ConvertXmlNodeListToDataTable(XmlNodeList xnl, string CamposLista)
        {
            //criando um estrutura de datatable
            DataTable dt = new DataTable();
            try
            {
                //percorendo os nomes das colunas do usuario
                foreach (string campo in CamposLista.Replace("(", "").Replace(")", "").Split(','))
                {
                    DataColumn dc = new DataColumn(campo, Type.GetType("System.String"));
                    dt.Columns.Add(dc);
                }

                int qtdCol = dt.Columns.Count;

                for (int i = 0; i < xnl.Count; i++)
                {
                    DataRow row = dt.NewRow();
                    for (int ic = 0; ic < qtdCol; ic++)
                    {
                        row[ic] = xnl.Item(i).ChildNodes[ic].InnerText;
                    }
                    dt.Rows.Add(row);
                }
            }
            catch (Exception e)
            {
                BaseMaster bm = new BaseMaster();
                bm.Page = this.Page;
                bm.HandlerMessage(e.Message);
            }
            return dt;
        }


        protected void ProcessarCommando(string command, ref UpdatePanel pnlContent)
        {

            //inicializando valores validade -> update
            double dblValor = 0;

            //convertendo validade no tipo double
            double.TryParse(command, out dblValor);

            //declarando variaveis principais dinamicas
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider(); // definindo o tipo de  codigo 

            System.CodeDom.Compiler.CompilerParameters compilerparams = new System.CodeDom.Compiler.CompilerParameters(); //parametros
            compilerparams.ReferencedAssemblies.Add("System.dll");
            compilerparams.ReferencedAssemblies.Add(typeof(TextBox).Assembly.Location);//chama biblioteca system web
            compilerparams.ReferencedAssemblies.Add(typeof(Base).Assembly.Location);//chama biblioteca da aplicação -quebra de galho pq nao achei uma biblioteca com o Componente calendario
            compilerparams.ReferencedAssemblies.Add(typeof(CalendarExtender).Assembly.Location);//chama biblioteca ajax  Collapsible..
            compilerparams.GenerateExecutable = false; //gera arquivo executável???
            compilerparams.GenerateInMemory = true; //compilar na memoria sem precisar gerar arquivo temporario

            //inicializando para ter intelli
            TextBox tbx = (TextBox)FindCtr(pnlContent.Controls, "txtProdutosESTOQUEMINIMO", new TextBox(), false);

            string sourcePath = // caminho onde esta o aquivo
                                        @"using System;
                                        using System.Collections.Generic;
                                        using Gestor;
                                        using System.Web.UI;
                                        using System.Web.UI.WebControls;
                                        using AjaxControlToolkit;
                                        namespace Comando{                                      
                                      public class Avaliador{
                                      public void Evaluate(double valor,ref TextBox txt2)
                                      { 
                                        
                                        
                                        txt2.Text = string.Format(""resultado={0}"", valor *3);
                                        }}} ";//aqui esta a string de comando

            System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(compilerparams, sourcePath);
            //tratamento de erro
            if (results.Errors.HasErrors)
            {
                string erro = "";
                erro = results.Errors.Count.ToString() + " Erro:";
                for (int x = 0; x < results.Errors.Count; x++)
                    erro = erro + "\r\nLinha: " + results.Errors[x].Line.ToString() + " - " +
                    results.Errors[x].ErrorText;
                throw new ArgumentException(erro + "\r\n\r\n");
            }

            System.Reflection.MethodInfo main = results.CompiledAssembly.GetType("Comando.Avaliador").GetMethod("Evaluate");
            main.Invoke(results.CompiledAssembly.CreateInstance("Comando.Avaliador"), new object[] { dblValor, tbx });
        }

        /// <summary>
        /// Função do sistema para enviar emails ! chama os emails cadastrados em banco. -> configurando o email
        /// </summary>
        /// <param name="codMail">informar o codigo do email, para enviar email especifico!</param>
        public void SendMail(string codMail, string codReg = "")//parametro opcional
        {
            try
            {
                //codEmail is IsNullOrEmpty
                List<EmailAuto> listMail;
                if (!string.IsNullOrEmpty(codMail))
                {
                    listMail = new EmailAuto().Get_allMailAuto(connectionString, string.Format("COD={0}", codMail), codReg); //chamando codMail especifico
                }
                else
                {
                    listMail = new EmailAuto().Get_allMailAuto(connectionString, "", ""); //chamando todos na tabela

                }

                //percorrendo cada email cadastrado
                foreach (EmailAuto autoM in listMail)
                {

                    //getCodigo email cadastrado
                    Email eml = new Email().Get_EmailByCod(autoM.REMETENTE, connectionString);

                    //preencher assuntoEmail
                    string assunto = string.Format("{0}: ", autoM.ASSUNTO);
                    //percorrerDestinatarios
                    foreach (Destinatario dest in autoM.DESTINATARIOS)
                    {
                        //prenche TExto automaticamente
                        string txtEmail = autoM.TEXTO;
                        //replace url/produto
                        foreach (CamposReplace rp in dest.CAMPOSR)
                        {
                            txtEmail = txtEmail.Replace(rp.CAMPOTAG, rp.VALOR);
                        }
                        //concatenar o nomer
                        assunto += dest.NOME;

                        //enviar email - > com o Destinatario, email envio , assunto, copia das contas padrão, configura que é html
                        eml.EnviarEmail(dest.EMAIL, dest.NOME, autoM.ASSUNTO, txtEmail, autoM.COPIA_DESTINO, autoM.HTML);


                        //chamar proc caso o mesmo exista - Procedure 
                        if (!string.IsNullOrEmpty(autoM.EXEC_PROCEDURE))
                        {
                            autoM.ExecProcedure(this.connectionString, codReg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.PRINCIPAL == null)
                {
                    throw new Exception(ex.Message);
                }
                else
                {
                    this.principal.HandlerMessage(ex.Message);
                }
            }
        }
        #region "Web Service"

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        internal static object CallWebService(string webServiceAsmxUrl, string serviceName, string methodName, object[] args)
        {
            System.Web.Services.Description.ServiceDescription description;

            //Connect To the web service
            using (System.Net.WebClient client = new System.Net.WebClient())
            using (System.IO.Stream stream = client.OpenRead(webServiceAsmxUrl + "?wsdl"))

                //Now read the WSDL file describing a service.
                description = System.Web.Services.Description.ServiceDescription.Read(stream);

            ///// LOAD THE DOM /////////

            //Initialize a service description importer.
            System.Web.Services.Description.ServiceDescriptionImporter importer = new System.Web.Services.Description.ServiceDescriptionImporter();
            importer.ProtocolName = "Soap"; // Use SOAP 1.1.
            importer.AddServiceDescription(description, null, null); // Add the Description

            importer.Style = System.Web.Services.Description.ServiceDescriptionImportStyle.Client; // Web service or client? 
            importer.CodeGenerationOptions = System.Xml.Serialization.CodeGenerationOptions.GenerateProperties;

            //Generate a proxy namespace for the web service.
            System.CodeDom.CodeNamespace nmspace = new System.CodeDom.CodeNamespace();
            System.CodeDom.CodeCompileUnit unit = new System.CodeDom.CodeCompileUnit();
            unit.Namespaces.Add(nmspace);

            ////////// CREATE IT //////////

            //Convert the WSDL service description to a code proxy is a CodeDom object model
            //using the service importer.
            System.Web.Services.Description.ServiceDescriptionImportWarnings warnings = importer.Import(nmspace, unit);

            if (warnings == 0) //no warnings
            {
                //Write the code proxy using C#.
                System.CodeDom.Compiler.CodeDomProvider prov = System.CodeDom.Compiler.CodeDomProvider.CreateProvider("CSharp");
                System.CodeDom.Compiler.CompilerParameters options = new System.CodeDom.Compiler.CompilerParameters(new String[]{"System.dll",
                    "System.Web.Services.dll","System.Web.dll", "System.Xml.dll", "System.Data.dll"});

                // Compile the assembly proxy with the appropriate references
                System.CodeDom.Compiler.CompilerResults results = prov.CompileAssemblyFromDom(options, unit);

                // Check For Errors
                if (results.Errors.Count > 0)
                {
                    foreach (Object output in results.Errors)
                    {
                        System.CodeDom.Compiler.CompilerError oLine = (System.CodeDom.Compiler.CompilerError)output;
                    }

                    throw new Exception("Compile Error Occured calling webservice. Check Debug ouput window.");
                }
                ///// INVOKE THE WEBSERVICE  /////

                //Finally, Invoke the web service method.
                object wsvcClass = results.CompiledAssembly.CreateInstance(serviceName); // Start the service
                return wsvcClass.GetType().GetMethod(methodName).Invoke(wsvcClass, args);
            }
            else
            {
                return null;
            }
        }

        //consumir webservice
        protected string ConsumirWs(string link, string metodo)
        {
            string valorRetorno = "";   //retorno do metodo

            object[] results = new object[1]; //argumentos do metodo do web service teste é o valor passado
            results[0] = "teste";// passa argumento

            //trecho de codigo que invoca o webservice
            object retorno = CallWebService(link, "MeuServiço", metodo, results);

            //se o retorno foi diferente de nulo, converte o resultado para string e retorna essa string
            if (retorno != null)
            {
                valorRetorno = retorno.ToString();
            }
            return valorRetorno;
        }

        //metodos conectar web servie privado
        protected HttpWebRequest CreateWebRequest(string link)
        {
             HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(string.Format("{0}",link));
                wr.Headers.Add("SOAP:Action");
                wr.ContentType = "text/xml;charset=\"utf-8\"";
                wr.Accept = "text/xml";
                wr.Method = "POST";
            return wr;

        }

        //Consumir aqui assinc eu passo xml para depois poder transferir para cada pode consumir separado
        protected string ConsumirWsSoap(string link, string nameSpace, string metodo, string xml)
        {
            string retorno = "";
            try
            {
                RumWs mywsRum = new RumWs(link, nameSpace, metodo);

                XmlDocument xDocAux = new XmlDocument();
                xDocAux.LoadXml(xml);

                mywsRum.Invoke(xml);
                retorno = mywsRum.ResultString;
            }
            catch (Exception ex)
            {
            BaseMaster bm = new BaseMaster();
            bm.Page = this.Page;
            bm.HandlerMessage(ex.Message);
            }
            return retorno;
        }

        #endregion
    }
}
