/*
 * Test page for calling a SOAP service configured in the database. The button loads service 1,
 * takes its method with COD 1 and builds a SOAP 1.1 envelope around it. The reply from
 * ConsumirWsSoap is shown in txtResult.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Net.Security;
using Gestor.Classes;
using System.Data.SqlClient;
using System.Data;

namespace Gestor
{
public partial class TesteWs : Gestor.Base
{

    private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

    protected  void Page_Load(object sender, EventArgs e)
    {

    }

   

    protected void btnInvocar_Click(object sender, EventArgs e)
    {
        WebServiceUtil dadosWS = new WebServiceUtil();
        dadosWS.GetServico(1, connectionString);

        // With no method of COD 1, FirstOrDefault yields null and reading NOME throws. This
        // handler has no catch, so Application_Error sends the user to Erro.aspx.
        string nomeMetodo = dadosWS.METODOS.Where(m => m.COD == 1).FirstOrDefault().NOME;

        // The ns prefix is bound to the service NAMESPACE. The body holds the method element with
        // a single CTESTE parameter set to ?.
        string xml = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
                        <soap:Envelope 
                            xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
                            xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
                            xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:ns=""{0}"">
                            <soap:Header/>
                                <soap:Body>  
                                    <ns:{1}>
                                        {2}  
                                    </ns:{1}>     
                                </soap:Body>
                            </soap:Envelope> ", dadosWS.NAMESPACE, nomeMetodo , "<ns:CTESTE>?</ns:CTESTE>");


        txtResult.Text = ConsumirWsSoap(dadosWS.URL, dadosWS.NAMESPACE, nomeMetodo, xml);
    }
}
}
